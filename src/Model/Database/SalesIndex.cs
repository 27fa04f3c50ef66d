using SQLite;

namespace PrepaidMini.Model.Database
{
    public class SalesIndex
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int Index { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public int ProductId { get; set; }
    }
}
