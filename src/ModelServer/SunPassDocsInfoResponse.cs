namespace PrepaidMini.ModelServer
{
    public class SunPassDocsInfoResponse
    {
        public int Status { get; set; }
        public string ErrorMessage { get; set; }
        public SunPassDocData Data { get; set; }
    }
}
