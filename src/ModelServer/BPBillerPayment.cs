using SQLite;

namespace PrepaidMini.ModelServer
{
    /// <summary>
    /// Links a stored biller to one of its payment options.
    /// </summary>
    public class BPBillerPayment
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int BillerId { get; set; }
        public string PaymentProductId { get; set; }
    }
}
