namespace PrepaidMini.Model.Prepaid
{
    public class TerminalReleaseDetails
    {
        public int MerchantId { get; set; }
        public int TerminalId { get; set; }
        public int CanReleaseOrders { get; set; }
        public decimal Tax { get; set; }
    }
}
