/*
 * Loads the products for one country code from the database as soon as it is constructed.
 */
using PrepaidMini.Database;

namespace PrepaidMini.Model.Prepaid
{
    public class CountryProducts : BaseProduct
    {
        public CountryProducts(PrepaidDatabase productsDatabase, string countryCode) : base(productsDatabase)
        {
            Products = productsDatabase.GetProductsInCountryCode(countryCode);
        }
    }
}
