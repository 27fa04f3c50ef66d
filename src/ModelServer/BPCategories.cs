using SQLite;

namespace PrepaidMini.ModelServer
{
    public class BPCategories
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string ShortName { get; set; }
    }
}
