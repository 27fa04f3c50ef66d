namespace PrepaidMini.ModelServer
{
    public class AddOrderRequest
    {
        public decimal Amount { get; set; }
        public decimal Fee { get; set; }
        public decimal Tax { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string SerialNumber { get; set; }
        public string OrderDate { get; set; }
        public string AccountNumber { get; set; }
        public string ProductMainCode { get; set; }
        public string PhoneNumber { get; set; }
        public string AccountEmail { get; set; }
        public string SenderPhoneNumber { get; set; }
        public string SystemType { get; set; }
        public string VendorId { get; set; }
        public string AddInfo1 { get; set; }
        public string AddInfo2 { get; set; }
        public string AltAccountNumber { get; set; }
        public string CustomerName { get; set; }
        public string SenderName { get; set; }
        public string LicensePlate { get; set; }
        public string PaymentKeyWord { get; set; }
        public bool HasSunPassDocuments { get; set; }
    }
}
