namespace PrepaidMini.Model.Server.Tolls
{
    public class SunPassTransData
    {
        public decimal CurrentBalanceField { get; set; }
    }
}
