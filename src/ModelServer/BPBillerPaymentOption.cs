using SQLite;

namespace PrepaidMini.ModelServer
{
    public class BPBillerPaymentOption
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string ProductId { get; set; }
        public string PaymentDescription { get; set; }
        public string PaymentDescriptionAfterCutOff { get; set; }
        public decimal FeeAmount { get; set; }
    }
}
