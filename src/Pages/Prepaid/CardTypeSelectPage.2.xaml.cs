/*
 * Lets the user choose between PIN and pinless cards. Each button builds the matching product list
 * over the shared database and opens it in SelectProductPage.
 */
using System.Windows;
using System.Windows.Controls;
using PrepaidMini.Model.Prepaid;

namespace PrepaidMini.Pages.Prepaid
{
    public partial class CardTypeSelectPage : Page
    {
        public CardTypeSelectPage()
        {
            InitializeComponent();
            // Opening the page counts as activity and restarts the shared timeout.
            App.Initializer.TimeoutTimer.Reset();
        }

        private void PinCards_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectProductPage(new LongDistanceCards(App.Initializer.Database)));
        }

        private void PinlessCards_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectProductPage(new PinlessTopUp(App.Initializer.Database)));
        }
    }
}
