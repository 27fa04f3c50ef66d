/*
 * Numbers the active input field; Account and Document share 0, while Amount and LicensePlate
 * share 2.
 */
namespace PrepaidMini
{
    public enum ActiveFieldType
    {
        Account = 0,
        Document = 0,
        Confirmation = 1,
        Amount = 2,
        LicensePlate = 2,
        Payment = 3,
    }
}
