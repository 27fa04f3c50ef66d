/*
 * Holds one shared, writable setting: the number of bill-payment categories.
 */
namespace PrepaidMini
{
    /// <summary>
    /// Holder for extra services constant variables
    /// </summary>
    public static class BillPaymentConstant
    {
        public static int NumberOfCategories = 9;
    }
}
