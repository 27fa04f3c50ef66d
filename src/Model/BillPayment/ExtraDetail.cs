namespace PrepaidMini.Model.BillPayment
{
    public class ExtraDetail
    {
        public string Label { get; set; }
        public ExtraDetailType Type { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public string Data { get; set; }
    }
}
