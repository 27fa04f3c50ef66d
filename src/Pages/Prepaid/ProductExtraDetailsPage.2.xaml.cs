/*
 * Collects extra order details after the purchase page; for Cuballama products that means a sender
 * phone number. It then forwards the AddOrderRequest built by the previous page to PlaceOrderPage.
 * The product's ExtraDetails decides in the constructor which inputs are shown and whether keypad
 * commands exist at all. While the page is shown, the app-wide KeyboardHook feeds physical keys
 * into those same commands.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;

namespace PrepaidMini.Pages.Prepaid
{
    public partial class ProductExtraDetailsPage : Page, INotifyPropertyChanged
    {
        private Model.Database.Product product;

        private AddOrderRequest orderRequest;

        private string phoneNumber;

        public ProductExtraDetailsPage(Model.Database.Product product, AddOrderRequest orderRequest)
        {
            this.product = product;
            this.orderRequest = orderRequest;

            InitializeComponent();
            // Runs before DataContext is set. The visibility and title properties raise no change
            // notification, so bindings only see the values present when the context is assigned.
            InitializeExtraDetails(product.ExtraDetails);

            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand AddCharCommand { get; protected set; }

        public ICommand DeleteCharCommand { get; protected set; }

        public Model.Database.Product Product
        {
            get => product;

            set
            {
                product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        public string PhoneNumber
        {
            get => phoneNumber;

            set
            {
                phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        public string InputTitle { get; set; } = " ";

        public Visibility PhoneInputVisible { get; set; } = Visibility.Collapsed;

        public Visibility FullKeyboardVisible { get; set; } = Visibility.Collapsed;

        public Visibility NumericKeyboardVisible { get; set; } = Visibility.Collapsed;

        private void InitializeExtraDetails(string extraDetails)
        {
            if (extraDetails == ExtraDetail.Cuballama)
            {
                PhoneInputVisible = Visibility.Visible;
                NumericKeyboardVisible = Visibility.Visible;
                InputTitle = "Enter the Sender Phone Number";

                InitializePhoneKeyboard();
            }
        }

        private void InitializePhoneKeyboard()
        {
            // Commands are created only for Cuballama. For other products both stay null, which is
            // why the key hook calls them with ?..
            AddCharCommand = new Command<string>(value =>
            {
                if (value != "@")
                {
                    // Appending to a null PhoneNumber yields just the new character. '@' is
                    // dropped since a phone number has none.
                    PhoneNumber += value.ToLower();
                }

                App.Initializer.TimeoutTimer.Reset();
            });

            DeleteCharCommand = new Command<string>(value =>
            {
                if (value == "CLR")
                {
                    PhoneNumber = "";
                }
                else if (!string.IsNullOrEmpty(PhoneNumber))
                {
                    // Removes the last character; a null or empty number is left as it is.
                    PhoneNumber = PhoneNumber.Substring(0, PhoneNumber.Length - 1);
                }

                App.Initializer.TimeoutTimer.Reset();
            });
        }

        private bool ValidateExtraDetails(string extraDetails)
        {
            if (extraDetails == ExtraDetail.Cuballama)
            {
                // A null number counts as empty, and anything under 8 characters, e.g. 7 digits,
                // is rejected.
                if ((PhoneNumber ?? "").Length < 8)
                {
                    MessageBox.Show("You need to enter a valid phone number.", "Invalid Phone Number",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Copied before validating, so the request already holds the typed value even when the
            // check fails and the page stays.
            orderRequest.SenderPhoneNumber = PhoneNumber;

            if (ValidateExtraDetails(product.ExtraDetails))
            {
                NavigationService.Navigate(new PlaceOrderPage(null, orderRequest));
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached on load and detached on the first navigation away, so the
            // global key hook stops driving this page once it is left.
            NavigationService.Navigating += NavigationService_Navigating;
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            NavigationService.Navigating -= NavigationService_Navigating;
        }

        private void Initializer_KeyboardHook(object sender, string key)
        {
            // Control characters are ignored, except the DEL key name.
            if (!string.IsNullOrEmpty(key) && char.IsControl(key[0]) && key != "DEL")
            {
                return;
            }

            // With the numeric pad shown, only digits and DEL pass; e.g. 'A' is dropped.
            if (NumericKeyboardVisible == Visibility.Visible && !"1234567890".Contains(key) && key != "DEL")
            {
                return;
            }

            ICommand command = key == "DEL" ? DeleteCharCommand : AddCharCommand;
            // Keys are upper-cased here and lower-cased again by AddCharCommand. DEL removes one
            // character.
            command?.Execute(key.ToUpper());
        }
    }
}
