/*
 * Names the three panels of the order flow: confirmation, placing, placed.
 */
namespace PrepaidMini.Pages
{
    public enum VisiblePanel
    {
        Confirmation,
        PlacingOrder,
        OrderPlaced
    }
}
