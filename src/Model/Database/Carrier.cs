using SQLite;

namespace PrepaidMini.Model.Database
{
    public class Carrier
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
