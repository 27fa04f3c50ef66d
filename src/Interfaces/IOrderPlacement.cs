/*
 * Declares a single query reporting whether an order is currently being placed.
 */
namespace PrepaidMini.Interfaces
{
    public interface IOrderPlacement
    {
        bool IsPlacingOrder();
    }
}
