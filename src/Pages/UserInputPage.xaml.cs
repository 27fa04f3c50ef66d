/*
 * Collects a short text or numeric entry from the on-screen keyboard or from the key hook, and
 * hands it back to the caller as this PageFunction's string result. The add and delete commands
 * edit InputData, apply the length limit and restart the inactivity timer. Hook keystrokes are
 * filtered and then routed to those same commands. The hook is attached when the page loads and
 * detached on the next navigation. Cancel either goes back one page or unwinds the whole history.
 */
using PrepaidMini.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages
{
    /// <summary>
    /// Interaction logic for UserInputPage.xaml
    /// </summary>
    public partial class UserInputPage : PageFunction<string>, INotifyPropertyChanged
    {
        /// <summary>
        /// A value of 0 means there is no length limit; see AddCharCommand.
        /// </summary>
        private readonly int maxLength;
        private readonly bool homeOnCancel;

        private KeyboardType keyboard = KeyboardType.NumericKeyboard;
        private string authorizationTitle = "";
        private string inputData = "";

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Information => $"Serial: {App.Initializer.DeviceIdentifier} Version: {Assembly.GetExecutingAssembly().GetName().Version.Major}.{Assembly.GetExecutingAssembly().GetName().Version.Minor}";

        public KeyboardType Keyboard
        {
            get => keyboard;
            set
            {
                keyboard = value;
                OnPropertyChanged(nameof(Keyboard));
            }
        }
        public string AuthorizationTitle
        {
            get => authorizationTitle;
            set
            {
                authorizationTitle = value;
                OnPropertyChanged(nameof(AuthorizationTitle));
            }
        }

        public string InputData
        {
            get => inputData;
            set
            {
                inputData = value;
                OnPropertyChanged(nameof(InputData));
            }
        }

        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        public Visibility IsToolbarActive { get; set; } = Visibility.Hidden;

        public Visibility IsSearchVisible { get; set; } = Visibility.Hidden;

        /// <summary>
        /// Constructor
        /// <param name="title">The title for this page</param>
        /// <param name="maxLength">Maximum number of characters able to be entered</param>
        /// <param name="isNumericKeyboard">Numeric keyboard if true, Alphabetical if false</param>
        /// </summary>
        public UserInputPage(string title, int maxLength, bool isNumericKeyboard = true, bool isAdministration = false, bool homeOnCancel = false)
        {
            InitializeComponent();

            // The commands are created before DataContext is set because their properties raise no
            // change notification.
            CreateKeyboardCommands();

            this.maxLength = maxLength;
            this.homeOnCancel = homeOnCancel;

            // Writes the field directly, so no PropertyChanged is raised. Bindings still read the
            // title because DataContext is set afterwards.
            authorizationTitle = title;
            Keyboard = isNumericKeyboard ? KeyboardType.NumericKeyboard : KeyboardType.FullKeyboard;

            DataContext = this;

            App.Initializer.TimeoutTimer.Reset();
        }

        private void CreateKeyboardCommands()
        {
            // Example: with maxLength 4 and InputData "123", adding "4" gives "1234", and a fifth
            // character is ignored. The timer is restarted on every press, even one that is
            // ignored.
            AddCharCommand = new Command<string>(value =>
            {
                if (maxLength == 0 || InputData.Length < maxLength)
                {
                    InputData += value;
                }

                App.Initializer.TimeoutTimer.Reset();
            });

            // "CLR" clears all input, and any other value removes the last character. Empty input
            // stays unchanged.
            DeleteCharCommand = new Command<string>(value =>
            {
                if (value == "CLR")
                {
                    InputData = "";
                }
                else if (InputData.Length > 0)
                {
                    InputData = InputData.Substring(0, InputData.Length - 1);
                }

                App.Initializer.TimeoutTimer.Reset();
            });
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the main window is a NavigationWindow.
            if (Application.Current.MainWindow is NavigationWindow mainWindow)
            {
                if (homeOnCancel)
                {
                    while (mainWindow.NavigationService != null && mainWindow.NavigationService.CanGoBack)
                    {
                        mainWindow.NavigationService.GoBack();
                    }
                }
                else if (mainWindow.CanGoBack)
                {
                    mainWindow.GoBack();
                }
            }
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Empty input keeps the page open with an error naming the title. Otherwise the text
            // is sent through OnReturn to the Return handlers.
            if (string.IsNullOrEmpty(InputData))
            {
                MessageBox.Show($"Please enter a valid {AuthorizationTitle}.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                OnReturn(new ReturnEventArgs<string>(InputData));
            }
        }

        private void PageFunction_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigating += NavigationService_Navigating;
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        /// <summary>
        /// Both handlers are removed on the first Navigating event, so the page must load again
        /// before it re-attaches them.
        /// </summary>
        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            NavigationService.Navigating -= NavigationService_Navigating;
        }

        private void Initializer_KeyboardHook(object sender, string key)
        {
            // Empty keys and keys that start with a control character are ignored.
            if (string.IsNullOrEmpty(key) || char.IsControl(key[0]))
            {
                return;
            }

            // With the numeric keyboard, only keys found in the digit string and DEL get through.
            // Accepted keys are upper-cased, and DEL then goes to the delete command while
            // everything else is added.
            if (Keyboard == KeyboardType.NumericKeyboard && !"1234567890".Contains(key) && key != "DEL")
            {
                return;
            }

            (key == "DEL" ? DeleteCharCommand : AddCharCommand).Execute(key.ToUpper());
        }
    }
}
