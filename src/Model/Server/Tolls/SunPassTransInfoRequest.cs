namespace PrepaidMini.Model.Server.Tolls
{
    public class SunPassTransInfoRequest
    {
        public string TransporderNumber { get; set; }
        public int MerchantId { get; set; }
    }
}
