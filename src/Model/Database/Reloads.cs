using SQLite;

namespace PrepaidMini.Model.Database
{
    /// <summary>
    /// IsInternational is 0 for domestic, 1 for international and -1 for pinless reloads.
    /// </summary>
    public class Reloads
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public int ProductID { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
        public bool IsPinless { get; set; }
        public int IsInternational { get; set; }
    }
}
