using System;

namespace PrepaidMini.ModelServer
{
    public class ExecuteOrderRequest
    {
        public int MerchantId { get; set; }
        public int TerminalId { get; set; }
        public int OrderNumber { get; set; }
        public string SerialNumber { get; set; }
        public string CashierNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
