namespace PrepaidMini.ModelServer
{
    /// <summary>
    /// Status "0" means the message was sent.
    /// </summary>
    public class SmsResponse
    {
        public string Status { get; set; }
        public string Description { get; set; }
    }
}
