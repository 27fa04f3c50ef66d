/*
 * Menu page for two Sunpass actions: it restarts the shared timeout timer when created, and each
 * button navigates to a new replenish page or document-payment page.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrepaidMini.Pages.Sunpass
{
    /// <summary>
    /// Interaction logic for SelectSunpassPage.xaml
    /// </summary>
    public partial class SelectSunpassPage : Page
    {
        public SelectSunpassPage()
        {
            InitializeComponent();
            App.Initializer.TimeoutTimer.Reset();
        }

        private void ReplenishButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new ReplenishPage());
        }

        private void PayDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PayDocumentPage());
        }
    }
}
