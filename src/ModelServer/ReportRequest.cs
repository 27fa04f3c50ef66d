namespace PrepaidMini.ModelServer
{
    public class ReportRequest
    {
        public int MerchantId { get; set; }
        public int TerminalId { get; set; }
        public int DateType { get; set; }
        public string SerialNumber { get; set; }
        public string Cashier { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
