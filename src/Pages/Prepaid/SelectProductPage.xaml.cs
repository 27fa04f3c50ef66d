/*
 * Lists the products of a given product source and opens purchase details for the one tapped. The
 * page binds directly to the source's Products, or to null when no source is given, and each
 * product button carries its Product in Tag.
 */
using PrepaidMini.Model.Database;
using PrepaidMini.Model;
using System.Windows;
using System.Windows.Controls;

namespace PrepaidMini.Pages.Prepaid
{
    /// <summary>
    /// Select product page control.
    /// </summary>
    public partial class SelectProductPage : Page
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectProductPage"/> class.
        /// </summary>
        /// <param name="product">Product to be displayed for selection.</param>
        public SelectProductPage(BaseProduct product)
        {
            InitializeComponent();
            DataContext = product?.Products;
            App.Initializer.TimeoutTimer.Reset();
        }

        private void ProductButton_Click(object sender, RoutedEventArgs e)
        {
            // A button whose Tag is not a Product does nothing.
            Product product = (sender as Button).Tag as Product;
            if (product != null)
            {
                NavigationService.Navigate(new PurchaseDetailsPage(product));
            }
        }
    }
}
