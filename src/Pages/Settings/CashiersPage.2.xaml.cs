/*
 * Manages cashiers through a two-step keypad flow: the user first types a cashier number of at
 * most four characters, then a name, and the pair is saved to the database and the list is
 * reloaded. ModifyPageDetails switches between the two steps. It either resets or keeps the shared
 * CashierData and activeField state. The keyboard commands edit whichever field activeField points
 * at. Characters arrive from bound keypad buttons through AddCharCommand and DeleteCharCommand, or
 * from the application keyboard hook. The hook is subscribed only while the page is loaded, and it
 * filters keys before passing them to the same commands.
 */
using PrepaidMini.Model.Database;
using PrepaidMini.Utilities;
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
        protected void OnPropertyChanged ( [CallerMemberName] string propertyName = null )
        {
            PropertyChanged?.Invoke ( this, new PropertyChangedEventArgs ( propertyName ) );
        }
        /// <summary>
        /// Shows the numeric keypad while the number (field 0) is edited and the full keyboard for
        /// the name. ModifyPageDetails raises this property after it changes activeField.
        /// </summary>
        public KeyboardType Keyboard => ( activeField == 0 ) ? KeyboardType.NumericKeyboard : KeyboardType.FullKeyboard;
        public List<Cashier> CashiersList { get; set; }

        public string ButtonText { get; set; } = "Next";

        public Visibility IsNameVisible { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// Index 0 holds the cashier number and index 1 the name. Items are replaced in place, so
        /// each change is announced by raising CashierData by name.
        /// </summary>
        public List<string> CashierData { get; set; } = new List<string> { "", "" };

        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        /// <summary>
        /// Index into CashierData that the keyboard edits: 0 for the number step, 1 for the name
        /// step.
        /// </summary>
        int activeField = 0;

        public CashiersPage()
        {
            // Loads the cashier list and starts in the empty number step.
            ModifyPageDetails ( true );
            CreateKeyboardCommands ();

            InitializeComponent ();

            DataContext = this;
        }

        private void CreateKeyboardCommands ()
        {
            AddCharCommand = new Command<string> ( value =>
            {
                // The number is capped at four characters: with "123" typed, "4" gives "1234" and
                // a fifth digit is dropped. The name has no cap here.
                if ( activeField == 0 && CashierData [ activeField ].Length == 4 )
                {
                    return;
                }

                CashierData [ activeField ] += value;

                OnPropertyChanged ( "CashierData" );
            } );

            DeleteCharCommand = new Command<string> ( value =>
            {
                // "CLR" discards both fields and returns to the number step. Any other value
                // deletes the last character of the active field, and an empty field is left
                // unchanged.
                if ( value == "CLR" )
                {
                    ModifyPageDetails ( true );
                }
                else if ( CashierData [ activeField ].Length > 0 )
                {
                    CashierData [ activeField ] = CashierData [ activeField ].Substring ( 0, CashierData [ activeField ].Length - 1 );
                }

                OnPropertyChanged ( "CashierData" );
            } );
        }

        private void ModifyPageDetails ( bool initialize )
        {
            // With true, the cashiers are reloaded and the page resets to an empty number step.
            // With false, the page moves to the name step and keeps the typed number in
            // CashierData[0].
            if ( initialize )
            {
                CashiersList = App.Initializer.Database.GetAllCashiers ().ToList ();

                ButtonText = "Next";

                activeField = 0;

                CashierData [ 0 ] = "";
                CashierData [ 1 ] = "";

                IsNameVisible = Visibility.Collapsed;
            }
            else
            {
                ButtonText = "Add Cashier";

                activeField = 1;

                IsNameVisible = Visibility.Visible;
            }

            // Every bound property is raised here because these auto-properties do not notify on
            // their own.
            OnPropertyChanged ( "ButtonText" );
            OnPropertyChanged ( "CashierData" );
            OnPropertyChanged ( "Keyboard" );
            OnPropertyChanged ( "IsNameVisible" );
            OnPropertyChanged ( "CashiersList" );
        }

        private void RemoveButton_Click ( object sender, RoutedEventArgs e )
        {
            // The remove button sits in a cashier row, so its DataContext is that row's Cashier.
            Cashier cashier = ( ( sender as Button ).DataContext as Cashier );

            if ( MessageBox.Show ( $"Are you sure you want to remove cashier {cashier.Number} ?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question ) == MessageBoxResult.Yes )
            {
                App.Initializer.Database.DeleteCashier ( cashier.Number );

                // The list is reloaded from the database rather than edited locally, so it matches
                // what is stored.
                CashiersList = App.Initializer.Database.GetAllCashiers ().ToList ();

                OnPropertyChanged ( "CashiersList" );
            }
        }

        private void NextButton_Click ( object sender, RoutedEventArgs e )
        {
            // The first press validates the number and advances to the name step. The second press
            // saves the cashier and resets the page.
            if ( activeField == 0 )
            {
                // Rejects an empty number or one longer than four characters, then rejects a
                // number that already exists in the database.
                if ( string.IsNullOrEmpty ( CashierData [ 0 ] ) || CashierData [ 0 ].Length > 4 )
                {
                    MessageBox.Show ( "The cashier number MUST be a number between 0 and 9999.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand );

                    return;
                }
                else if ( App.Initializer.Database.GetCashier ( CashierData [ 0 ] ) != null )
                {
                    MessageBox.Show ( "This cashier number already exists.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand );

                    return;
                }
                else
                    ModifyPageDetails ( false );
            }
            else
            {
                Cashier cashier = new Cashier
                {
                    Name = CashierData [ 1 ],
                    Number = CashierData [ 0 ]
                };

                App.Initializer.Database.SaveCashier ( cashier );

                ModifyPageDetails ( true );
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscriptions are made on load and removed on the next navigation away, so the
            // shared keyboard hook feeds this page only while it is shown.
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
            // Keys that are empty or start with a control character are ignored. With the full
            // keyboard every other key passes, and "DEL" also passes the numeric filter.
            bool valid = !string.IsNullOrEmpty(key) && !char.IsControl(key[0]);

            if (valid)
            {
                if (Keyboard == KeyboardType.NumericKeyboard && !"1234567890".Contains(key) && key != "DEL")
                    return; // when the keypad is active we only take the numeric keys into account

                // we care only printable characters
                (key == "DEL" ? DeleteCharCommand : AddCharCommand).Execute(key.ToUpper());
            }
        }
    }
}
