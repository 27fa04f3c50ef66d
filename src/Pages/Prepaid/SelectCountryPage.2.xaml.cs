/*
 * Lists countries from the database. On a choice it loads that country's products, skipping the
 * product list when there is only one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Prepaid;

namespace PrepaidMini.Pages.Prepaid
{
    /// <summary>
    /// Interaction logic for SelectCountryPage.xaml
    /// </summary>
    public partial class SelectCountryPage : Page
    {
        public IEnumerable<SearchItem> Details { get; set; }

        public SelectCountryPage()
        {
            // Filled before InitializeComponent and DataContext; the property raises no
            // notification, so it must be ready before binding.
            Details = App.Initializer.Database.GetSearchItems(SearchType.Countries, "");

            InitializeComponent();

            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        private void CountryButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks whose Tag is not a SearchItem holding a Country are ignored.
            var details = (sender as Button).Tag as SearchItem;
            if (details?.Item is Country country)
            {
                CountryProducts products = new CountryProducts(App.Initializer.Database, country.CountryCode);

                // More than one product shows the list, exactly one opens its purchase page
                // directly, and none shows a message.
                if (products.Products.Count() > 1)
                {
                    NavigationService.Navigate(new SelectProductPage(products));
                }
                else if (products.Products.Count() == 1)
                {
                    NavigationService.Navigate(new PurchaseDetailsPage(products.Products.ElementAt(0)));
                }
                else
                {
                    MessageBox.Show("There are no products available for this country.", "Information",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
    }
}
