using SQLite;

namespace PrepaidMini.Model.Database
{
    public class LongDistance
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int ProductID { get; set; }
    }
}
