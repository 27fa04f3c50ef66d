namespace PrepaidMini.ModelServer
{
    public class SalesIndexResponse
    {
        public int Index { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
    }
}
