namespace PrepaidMini.Model.Server.Tolls
{
    public class SunPassTransInfoResponse
    {
        public int Status { get; set; }
        public string ErrorMessage { get; set; }
        public SunPassTransData Data { get; set; }
    }
}
