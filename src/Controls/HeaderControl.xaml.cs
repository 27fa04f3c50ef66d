/*
 * Header bar button handlers; most of them act on the application's main window when it is a
 * NavigationWindow. Home returns to the first page. Back goes one step back. Search chooses
 * between a biller search and a product search based on the current page. Administration opens
 * settings. Only Search and Back reset App.Initializer.TimeoutTimer.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using PrepaidMini.Pages.BillPayment;
using PrepaidMini.Pages.Prepaid;
using PrepaidMini.Pages.Settings;

namespace PrepaidMini.Controls
{
    /// <summary>
    /// Interaction logic for HeaderControl.xaml
    /// </summary>
    public partial class HeaderControl : UserControl
    {
        public HeaderControl()
        {
            InitializeComponent();

            // The demo label appears only in demo mode; Hidden keeps its layout space, so the
            // header does not shift.
            demoLabel.Visibility = App.Initializer.IsInDemoMode ? Visibility.Visible : Visibility.Hidden;
            feedbackButton.Visibility = Visibility.Visible;
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow mainWindow = Application.Current.MainWindow as NavigationWindow;

            // Calls GoBack while a back entry remains, so the window unwinds to the first journal
            // page instead of going back one step.
            while (mainWindow?.NavigationService != null && mainWindow.NavigationService.CanGoBack)
            {
                mainWindow?.NavigationService?.GoBack();
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow mainWindow = Application.Current.MainWindow as NavigationWindow;

            // The four bill-payment pages lead to a biller search with an empty filter; any other
            // page leads to the product search.
            if (mainWindow.Content is CategoriesPage ||
                mainWindow.Content is AccountPage ||
                mainWindow.Content is ExtraDetailsPage ||
                mainWindow.Content is SelectBillerPage)
            {
                mainWindow?.Navigate(new SelectBillerPage(""));
            }
            else
            {
                mainWindow?.Navigate(new SearchProductPage());
            }
            App.Initializer.TimeoutTimer.Reset();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            var main = Application.Current.MainWindow as NavigationWindow;
            if (main.CanGoBack)
            {
                main.GoBack();
            }
            App.Initializer.TimeoutTimer.Reset();
        }

        private void AdministrationButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationWindow mainWindow = Application.Current.MainWindow as NavigationWindow;
            mainWindow?.Navigate(new SettingsPage());
        }

        private void FeedbackButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the feedback URL, built from App.HockeyAppKey, through the system's default
            // handler.
            Process.Start($@"https://rink.hockeyapp.net/apps/{App.HockeyAppKey}/feedback/new");
        }
    }
}
