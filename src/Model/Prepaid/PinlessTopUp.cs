using PrepaidMini.Database;

namespace PrepaidMini.Model.Prepaid
{
    /// <summary>
    /// Pinless reload products. CardTypeSelectPage shows these for pinless cards.
    /// </summary>
    public class PinlessTopUp : BaseProduct
    {
        public PinlessTopUp(PrepaidDatabase productsDatabase) : base(productsDatabase)
        {
            Products = productsDatabase.GetPinlessProducts();
        }
    }
}
