using SQLite;

namespace PrepaidMini.Model.Database
{
    public class Cashier
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Number { get; set; }
        public string Name { get; set; }
    }
}
