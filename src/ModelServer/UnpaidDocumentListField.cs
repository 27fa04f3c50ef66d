namespace PrepaidMini.ModelServer
{
    public class UnpaidDocumentListField
    {
        public string documentIdField { get; set; }
        public double documentPaymentAmountField { get; set; }
    }
}
