/*
 * Holds the bill-payment category count as a mutable static value.
 */
namespace PrepaidMini
{
    public static class BillPaymentConstant
    {
        public static int NumberOfCategories = 9;
    }
}
