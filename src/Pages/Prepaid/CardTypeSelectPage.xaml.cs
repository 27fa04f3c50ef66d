/*
 * Lets the user pick one of two prepaid card families and opens the product list for it, built
 * over the shared app database.
 */
using PrepaidMini.Model.Prepaid;
using System.Windows;
using System.Windows.Controls;

namespace PrepaidMini.Pages.Prepaid
{
    /// <summary>
    /// Card type select page control
    /// </summary>
    public partial class CardTypeSelectPage : Page
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CardTypeSelectPage"/> class.
        /// </summary>
        public CardTypeSelectPage()
        {
            InitializeComponent();
            // Opening the page counts as user activity, so the shared inactivity timer restarts.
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
