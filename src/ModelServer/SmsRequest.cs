namespace PrepaidMini.ModelServer
{
    public class SmsRequest
    {
        public string Phone { get; set; }
        public string Text { get; set; }
        public string DateTime { get; set; }
        public string Password { get; set; }
    }
}
