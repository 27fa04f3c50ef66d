using SQLite;

namespace PrepaidMini.Model.Database
{
    public class Product
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Name { get; set; }
        public string Code { get; set; }
        public string ImageDate { get; set; }
        public string DenominationsList { get; set; }
        public string BarcodesList { get; set; }
        public string ImagePath { get; set; }
        public string Disclaimer { get; set; }
        public string CountryCode { get; set; }
        public string DialCode { get; set; }
        public string ExtraDetails { get; set; }
        public decimal Fee { get; set; }
        public int FeeType { get; set; }
        public int CountryId { get; set; }
        public int CarrierId { get; set; }
        public bool AskPhoneNumber { get; set; }
        public ProductType Type { get; set; }

        /// <summary>
        /// The account or phone number typed on screen; it is not stored.
        /// </summary>
        [Ignore]
        public string PhoneNumber { get; set; } = "";

        [Ignore]
        public decimal SelectedAmount { get; set; }

        /// <summary>
        /// The product lists show a product by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
