/*
 * Settings hub that asks for a cashier number or merchant password on first load, then offers
 * cashier, report, customization, information and update actions. AuthenticateUser navigates to an
 * input page whose Return handler sets cashierNumber and isAdministrator. IsAuthenticated is set
 * right after navigating, so later Loaded events do not prompt again. The cashier number found
 * there is passed to ReportsPage. Administrators get a null number, which also makes
 * IsAdministrator visible.
 */
using PrepaidMini.Pages.Settings;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.Settings
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        string busyMessage;
        public string BusyMessage
        {
            get
            {
                return busyMessage;
            }
            set
            {
                busyMessage = value;
                OnPropertyChanged("BusyMessage");
            }
        }

        /// <summary>
        /// Hidden rather than collapsed, so administrator-only controls keep their layout space.
        /// </summary>
        public Visibility IsAdministrator => (isAdministrator) ? Visibility.Visible : Visibility.Hidden;

        public bool IsAuthenticated { get; set; }
        
        /// <summary>
        /// Stays "invalid" until a cashier or administrator authenticates, so a failed login leaves
        /// isAdministrator false.
        /// </summary>
        string cashierNumber = "invalid";
        bool isAdministrator;

        public SettingsPage()
        {
            InitializeComponent();

            DataContext = this;
            
            App.Initializer.TimeoutTimer.Reset();
        }

        private void CashiersButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CashiersPage());
        }

        private void ReportsButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes null for administrators, so their report requests carry no cashier.
            NavigationService.Navigate(new ReportsPage(cashierNumber));
        }

        private void InformationButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show($"MID: {App.Initializer.Merchant.MerchantId}\n" +
                                    $"TID:{App.Initializer.Merchant.TerminalId}\n" +
                                    $"SN: {App.Initializer.DeviceIdentifier}\n" +
                                    $"Tax : {App.Initializer.Merchant.Tax:F}%\n\n" +
                                    $"Updated on:{App.Initializer.Merchant.LastUpdate}",
                            "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void UpdateNowButton_Click(object sender, RoutedEventArgs e)
        {
            // Updating is refused while demo mode is on.
            if (App.Initializer.IsInDemoMode)
            {
                MessageBox.Show("You cannot update this terminal with DEMO mode active", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (MessageBox.Show("Do you want to update this terminal now ?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Starts another instance of this application's executable with the "/update"
                // argument, then closes the main window.
                Process.Start(Application.ResourceAssembly.Location, "/update");

                Application.Current.MainWindow.Close();
            }
        }

        private void AuthenticateUser()
        {
            NavigationWindow window = Application.Current.MainWindow as NavigationWindow;

            // Navigate to the User Input Page
            var uip = new UserInputPage("Enter Cashier Number or Password", 50, false, false, true);

            // The entry is checked in order: the default number when no cashiers exist, then a
            // stored cashier number, then the merchant password. The first match wins.
            uip.Return += async ( object origin, ReturnEventArgs<string> result ) =>
            {
                if ( !App.Initializer.Database.CashiersAvailable () && result.Result == "1234" ) // <- Always 1234 if no cashiers exist
                {
                    cashierNumber = result.Result;
                }
                else if ( App.Initializer.Database.GetCashier ( result.Result ) != null )
                {
                    cashierNumber = result.Result;
                }
                else if ( await MerchantPassword.Verify ( result.Result ) ) // cashierNumber remains NULL for administrators ...
                {
                    cashierNumber = null;
                }
                else
                {
                    ( Application.Current.MainWindow as NavigationWindow ).GoBack ();

                    MessageBox.Show ( "Invalid cashier number or password", "Error", MessageBoxButton.OK, MessageBoxImage.Hand );
                }

                // A cashier such as "0042" gives false, and the merchant password gives null and
                // so true. A rejected entry keeps the previous value, initially "invalid", so it
                // gives false.
                isAdministrator = string.IsNullOrEmpty ( cashierNumber );

                OnPropertyChanged ( "IsAdministrator" );
            };

            // this happens when the page is already visible (see Page_Loaded)
            window?.Navigate(uip);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsAuthenticated)
            {
                AuthenticateUser();

                // Set immediately, before the input page returns, so coming back to this page does
                // not start authentication again.
                IsAuthenticated = true;
            }
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CustomizationPage());
        }
    }
}
