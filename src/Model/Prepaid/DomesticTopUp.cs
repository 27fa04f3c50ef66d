/*
 * Loads the domestic reload products from the database as soon as it is constructed.
 */
using PrepaidMini.Database;

namespace PrepaidMini.Model.Prepaid
{
    public class DomesticTopUp : BaseProduct
    {
        public DomesticTopUp(PrepaidDatabase productsDatabase) : base(productsDatabase)
        {
            Products = productsDatabase.GetReloadProducts(ProductDestination.Domestic);
        }
    }
}
