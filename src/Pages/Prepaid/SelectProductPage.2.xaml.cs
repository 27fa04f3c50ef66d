/*
 * Shows a product list by binding the page directly to the given BaseProduct's Products. A click
 * opens that product's purchase page.
 */
using System.Windows;
using System.Windows.Controls;
using PrepaidMini.Model;

namespace PrepaidMini.Pages.Prepaid
{
    public partial class SelectProductPage : Page
    {
        public SelectProductPage(BaseProduct product)
        {
            InitializeComponent();

            DataContext = product?.Products;
            App.Initializer.TimeoutTimer.Reset();
        }

        private void ProductButton_Click(object sender, RoutedEventArgs e)
        {
            // Buttons whose Tag is not a Product do nothing.
            var product = (sender as Button).Tag as Model.Database.Product;

            if (product != null)
            {
                NavigationService.Navigate(new PurchaseDetailsPage(product));
            }
        }
    }
}
