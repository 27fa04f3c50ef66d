using SQLite;

namespace PrepaidMini.Model.Database
{
    public class Toll
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int ProductID { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
    }
}
