/*
 * Loads the bindable product list, either for all international reload products or, when a country
 * code is given, for that country only.
 */
using PrepaidMini.Database;

namespace PrepaidMini.Model.Prepaid
{
    public class InternationalTopUp : BaseProduct
    {
        public InternationalTopUp(PrepaidDatabase productsDatabase, string countryCode = null)
            : base(productsDatabase)
        {
            // Only null selects the unfiltered list; an empty string is passed on as a country
            // code.
            if (countryCode == null)
            {
                this.Products = productsDatabase.GetReloadProducts(ProductDestination.International);
            }
            else
            {
                this.Products = productsDatabase.GetProductsInCountryCode(countryCode);
            }
        }
    }
}
