namespace PrepaidMini.Model.BillPayment
{
    public class ExtraDetail : BaseClass
    {
        public string Label { get; set; }
        public ExtraDetailType Type { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        private string data;
        public string Data { get { return data; } set { data = value; OnPropertyChanged(); } }
    }
}
