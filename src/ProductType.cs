/*
 * Gives each product type a fixed code; the codes are sparse and ProductsInCountry is -1.
 */
namespace PrepaidMini
{
    public enum ProductType
    {
        LongDistance = 0,
        Pinless = 5,
        DomesticTopup = 6,
        InternationalTopup = 7,
        ProductsInCountry = -1,
        SunPass = 9,
        SunPassDocument = 10,
        BillPayment = 11,
    }
}
