namespace PrepaidMini.ModelServer
{
    public class PasswordRequest
    {
        public string SerialNumber { get; set; }
        public string MerchantPassword { get; set; }
    }
}
