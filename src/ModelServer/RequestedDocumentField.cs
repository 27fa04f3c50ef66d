namespace PrepaidMini.ModelServer
{
    public class RequestedDocumentField
    {
        public string documentIdField { get; set; }
        public double documentPaymentAmountField { get; set; }
    }
}
