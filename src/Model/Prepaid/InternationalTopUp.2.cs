/*
 * Loads international reload products, or one country's products when a code is given.
 */
using PrepaidMini.Database;

namespace PrepaidMini.Model.Prepaid
{
    public class InternationalTopUp : BaseProduct
    {
        public InternationalTopUp(PrepaidDatabase productsDatabase, string countryCode = null) : base(productsDatabase)
        {
            // Only null picks all international reloads; an empty string still goes to the country
            // lookup.
            if (countryCode == null)
            {
                Products = productsDatabase.GetReloadProducts(ProductDestination.International);
            }
            else
            {
                Products = productsDatabase.GetProductsInCountryCode(countryCode);
            }
        }
    }
}
