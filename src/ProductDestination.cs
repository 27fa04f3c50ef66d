/*
 * Splits products into domestic and international destinations.
 */
namespace PrepaidMini
{
    public enum ProductDestination
    {
        Domestic,
        International
    }
}
