/*
 * Lets the user choose between replenishing a transponder and paying a document, with each button
 * opening that page; constructing this page resets the inactivity timer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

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

            // Reset Timeout on start of page
            App.Initializer.TimeoutTimer.Reset();
        }

        /// <summary>
        /// Each click builds a new page instance, so the target starts empty and loads its product
        /// again.
        /// </summary>
        private void ReplenishButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new ReplenishPage());
        }

        private void PayDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new PayDocumentPage());
        }
    }
}
