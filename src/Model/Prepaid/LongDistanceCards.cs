/*
 * Loads the long-distance products from the database as soon as it is constructed.
 */
using PrepaidMini.Database;
using PrepaidMini.Model.Database;

namespace PrepaidMini.Model.Prepaid
{
    public class LongDistanceCards : BaseProduct
    {
        public LongDistanceCards(PrepaidDatabase productsDatabase) : base(productsDatabase)
        {
            Products = productsDatabase.GetLongDistanceProducts();
        }
    }
}
