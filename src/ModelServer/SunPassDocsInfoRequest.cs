namespace PrepaidMini.ModelServer
{
    public class SunPassDocsInfoRequest
    {
        public string DocumentId { get; set; }
        public string LicensePlate { get; set; }
        public string MerchantPassword { get; set; }
        public int MerchantId { get; set; }
    }
}
