/*
 * Code-behind for the country picker. It loads every country as a search item for the page's
 * buttons, and a click leads to the products of the chosen country: a product list, a single
 * product's purchase page, or a notice that there is nothing to buy.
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
    public partial class SelectCountryPage
    {
        public IEnumerable<SearchItem> Details { get; set; }

        public SelectCountryPage()
        {
            // Loaded before DataContext is assigned; an empty search text lists all countries.
            this.Details = App.Initializer.Database.GetSearchItems(SearchType.Countries, "");
            InitializeComponent();
            this.DataContext = this;

            App.Initializer.TimeoutTimer.Reset();
        }

        private void CountryButton_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag carries its SearchItem, and clicks on items that do not hold a
            // Country are ignored.
            var item = (sender as Button)?.Tag as SearchItem;
            var country = item?.Item as Country;

            if (country == null) return;

            var productBase = new CountryProducts(App.Initializer.Database, country.CountryCode);
            // With several products the customer chooses on the next page, and a single product
            // skips straight to its purchase details.
            if (productBase.Products.Count() > 1)
            {
                this.NavigationService.Navigate(new SelectProductPage(productBase));
            }
            else
            if (productBase.Products.Count() == 1)
            {
                this.NavigationService.Navigate(new PurchaseDetailsPage(productBase.Products.ElementAt(0)));
            }
            else
            {
                MessageBox.Show("There are no products available for this country.", "Information", MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }
    }
}
