/*
 * Lists five kinds of extra detail in the bill payment model.
 */
namespace PrepaidMini.Model.BillPayment
{
    public enum ExtraDetailType
    {
        SenderName,
        CustomerName,
        AddInfo1,
        AddInfo2,
        AltLookup
    }
}
