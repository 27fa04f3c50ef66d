/*
 * Lets a user list, remove and add cashiers through a two-step entry. A number of up to four
 * digits is typed first and checked against the database, then a name is typed before the cashier
 * is saved. Keys come either from the on-screen keyboard commands or from
 * App.Initializer.KeyboardHook, and both routes edit the same two-slot CashierData list, with
 * activeField choosing the slot. ModifyPageDetails switches between the number step and the name
 * step and raises the change notifications the XAML needs, since most properties here do not
 * notify on their own. The keyboard hook is attached when the page loads and detached on the next
 * navigation.
 */
using PrepaidMini.Model.Database;
using PrepaidMini.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.Settings
{
    /// <summary>
    /// Interaction logic for CashiersPage.xaml
    /// </summary>
    public partial class CashiersPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Public Properties

        /// <summary>
        /// Changed only inside ModifyPageDetails, which raises the notification itself, because
        /// this auto-property does not notify.
        /// </summary>
        public string ButtonText { get; set; } = "Next";

        public Visibility IsNameVisible { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// Derived from activeField, so it changes only when activeField does, and
        /// ModifyPageDetails raises its notification after switching steps.
        /// </summary>
        public KeyboardType Keyboard { get { return activeField == 0 ? KeyboardType.NumericKeyboard : KeyboardType.FullKeyboard; } }

        public List<Cashier> CashiersList { get; set; }

        public ICommand AddCharCommand { get; protected set; }

        public ICommand DeleteCharCommand { get; protected set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// 0 selects the number step and slot 0 of CashierData; 1 selects the name step and slot 1.
        /// </summary>
        private int activeField = 0;

        #endregion

        #region Public Fields

        /// <summary>
        /// Slot 0 holds the number and slot 1 the name. Editing an element raises no notification,
        /// so every change is followed by OnPropertyChanged("CashierData").
        /// </summary>
        public List<string> CashierData { get; set; } = new List<string>() { "", "" };

        #endregion

        public CashiersPage()
        {
            // Loads the cashier list and resets the entry state before InitializeComponent, so the
            // bindings find data once DataContext is set.
            ModifyPageDetails(true);
            CreateKeyboardCommands();
            InitializeComponent();
            DataContext = this;
        }

        private void CreateKeyboardCommands()
        {
            AddCharCommand = new Command<string>(value =>
            {
                // In the number step, typing stops at four characters. With "123" entered, "4"
                // gives "1234" and any further digit is ignored. The name step has no limit.
                if (activeField == 0 && CashierData[activeField].Length == 4)
                {
                    // maximum length is 4 digits
                    return;
                }

                CashierData[activeField] += value;

                OnPropertyChanged("CashierData");
            });

            DeleteCharCommand = new Command<string>(value =>
            {
                // CLR resets the whole entry, returning to the number step with both slots
                // emptied. Any other value removes the last character of the active slot and does
                // nothing on an empty slot.
                if (value == "CLR")
                {
                    ModifyPageDetails(true);
                }
                else if (CashierData[activeField].Length > 0)
                {
                    CashierData[activeField] = CashierData[activeField].Substring(0, CashierData[activeField].Length - 1);
                }

                OnPropertyChanged("CashierData");
            });
        }

        private void ModifyPageDetails(bool initialize)
        {
            if (initialize)
            {
                // Reloaded on every reset, so the list includes a cashier that was just saved.
                CashiersList = App.Initializer.Database.GetAllCashiers().ToList();

                ButtonText = "Next";
                activeField = 0;
                CashierData[0] = "";
                CashierData[1] = "";
                IsNameVisible = Visibility.Collapsed;
            }
            else
            {
                // Keeps the typed number in slot 0 and moves typing to the name slot.
                ButtonText = "Add Cashier";
                activeField = 1;
                IsNameVisible = Visibility.Visible;
            }

            OnPropertyChanged("ButtonText");
            OnPropertyChanged("CashierData");
            OnPropertyChanged("Keyboard");
            OnPropertyChanged("IsNameVisible");
            OnPropertyChanged("CashiersList");
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is taken as the Cashier shown in its row.
            Cashier cashier = (sender as Button).DataContext as Cashier;

            if (MessageBox.Show(string.Format("Are you sure you want to remove cashier {0} ?", cashier.Number), "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                App.Initializer.Database.DeleteCashier(cashier.Number);

                // Read again from the database after the deletion, so the list matches what is
                // stored.
                CashiersList = App.Initializer.Database.GetAllCashiers().ToList();
                OnPropertyChanged("CashiersList");
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (activeField == 0) // number
            {
                // Typing already caps the number at four characters; this check also rejects an
                // empty number.
                if (string.IsNullOrEmpty(CashierData[0]) || CashierData[0].Length > 4)
                {
                    MessageBox.Show("The cashier number MUST be a number between 0 and 9999.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // A non-null lookup means the number is taken, so the page stays in the number
                // step.
                if (App.Initializer.Database.GetCashier(CashierData[0]) != null)
                {
                    MessageBox.Show("This cashier number already exists.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ModifyPageDetails(initialize: false);
                return;
            }

            // Reached only in the name step, after the number passed both checks.
            Cashier cashierToAdd = new Cashier()
            {
                Name = CashierData[1],
                Number = CashierData[0],
            };

            App.Initializer.Database.SaveCashier(cashierToAdd);
            // Returns to the number step and reloads the list, which now holds the new cashier.
            ModifyPageDetails(initialize: true);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Both subscriptions are removed in NavigationService_Navigating, so the hook stops
            // editing this page once navigation away begins.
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
            // Drops empty keys and keys whose first character is a control character.
            if (string.IsNullOrEmpty(key) || char.IsControl(key[0]))
            {
                return;
            }

            // In the number step only digits and DEL pass. DEL then goes to the delete command,
            // and any other key is added upper-cased.
            if (Keyboard == KeyboardType.NumericKeyboard && "1234567890".Contains(key) == false && key != "DEL")
            {
                return;
            }

            (key == "DEL" ? DeleteCharCommand : AddCharCommand).Execute(key.ToUpper());
        }
    }
}
