/*
 * Settings hub that asks for a cashier number or password the first time it loads, then offers
 * cashiers, reports, customization, terminal information and terminal update. Authentication runs
 * on a separate input page whose Return handler sets the cashier number and the administrator
 * flag, and IsAdministrator turns that flag into a Visibility for the view. The cashier number is
 * passed on to the reports page, where null means the merchant password was used.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.Settings
{
    public partial class SettingsPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



        #region BusyInformation
        private string busyMessage;

        /// <summary>
        /// Gets or sets the busy message.
        /// </summary>
        /// <value>
        /// The busy message.
        /// </value>
        public string BusyMessage
        {
            get
            {
                return busyMessage;
            }
            set
            {
                busyMessage = value;
                OnPropertyChanged(nameof(BusyMessage));
            }
        }

        #endregion
        
        /// <summary>
        /// Computed from isAdministrator, so its change notification is raised by hand once
        /// authentication finishes.
        /// </summary>
        public Visibility IsAdministrator
        {
            get
            {
                return isAdministrator ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool IsAuthenticated { get; set; }

        /// <summary>
        /// The cashier number
        /// </summary>
        private string cashierNumber = "invalid";

        /// <summary>
        /// The is administrator
        /// </summary>
        private bool isAdministrator = false;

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
            // Passes null after a merchant-password login and the cashier's number otherwise;
            // before authentication completes it is the initial placeholder.
            NavigationService.Navigate(new ReportsPage(cashierNumber));
        }

        private void InformationButton_Click(object sender, RoutedEventArgs e)
        {
            // Tax is shown with fixed-point formatting of the merchant's tax value.
            MessageBox.Show(
                $"MID: {App.Initializer.Merchant.MerchantId}\n" +
                $"TID:{App.Initializer.Merchant.TerminalId}\n" +
                $"SN: {App.Initializer.DeviceIdentifier}\n" + 
                $"Tax : {App.Initializer.Merchant.Tax:F}%\n\n" +
                $"Updated on:{App.Initializer.Merchant.LastUpdate}",
                "Information",
                MessageBoxButton.OK,
                MessageBoxImage.Asterisk);
        }

        private void UpdateNowButton_Click(object sender, RoutedEventArgs e)
        {
            // Demo mode blocks updates before any confirmation is asked.
            if (App.Initializer.IsInDemoMode)
            {
                MessageBox.Show("You cannot update this terminal with DEMO mode active",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            if (MessageBox.Show("Do you want to update this terminal now ?",
                "Question",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Starts a new instance of this application's own executable with the /update
                // argument, then closes the main window so the update runs in the new process.
                Process.Start(Application.ResourceAssembly.Location, "/update");
                Application.Current.MainWindow.Close();
            }
        }

        private void AuthenticateUser()
        {
            var mainWindow = Application.Current.MainWindow as NavigationWindow;

            var nextPage = new UserInputPage("Enter Cashier Number or Password",
                50, false, false, true);

            nextPage.Return += async (origin, result) =>
            {
                // Inputs are accepted in order: the fixed code only while no cashiers exist, then
                // a stored cashier matching the input, then the merchant password checked
                // asynchronously.
                if ((App.Initializer.Database.CashiersAvailable() == false) && (result.Result == "1234"))
                {
                    cashierNumber = result.Result;
                }
                else if(App.Initializer.Database.GetCashier(result.Result) != null)
                {
                    cashierNumber = result.Result;
                }
                else
                {
                    bool valid = await MerchantPassword.Verify(result.Result);
                    if (valid)
                    {
                        // A null cashier number marks a merchant-password login, which the check
                        // below turns into administrator access.
                        cashierNumber = null;
                    }
                    else
                    {
                        (Application.Current.MainWindow as NavigationWindow).GoBack();
                        // On failure the input page is popped and the cashier number keeps its
                        // previous value, the non-empty placeholder on first use, so administrator
                        // access stays off.
                        MessageBox.Show("Invalid cashier number or password",
                            "Error",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }

                // Any non-empty cashier number, the placeholder included, means a regular cashier;
                // only null or empty grants administrator visibility.
                isAdministrator = String.IsNullOrEmpty(cashierNumber);
                OnPropertyChanged(nameof(IsAdministrator));

            };
            // If the main window is not a NavigationWindow, mainWindow is null and no prompt is
            // shown.
            mainWindow?.Navigate(nextPage);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsAuthenticated)
            {
                AuthenticateUser();
                // Set right after the prompt is opened and before the user answers, so when this
                // page loads again after the input page returns, it does not prompt a second time.
                IsAuthenticated = true;
            }
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CustomizationPage());
        }
    }
}
