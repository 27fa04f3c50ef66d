using SQLite;

namespace PrepaidMini.Model.Database
{
    public class Country
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Name { get; set; }
        public string CountryCode { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
