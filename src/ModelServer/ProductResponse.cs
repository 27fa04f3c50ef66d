using System.Collections.Generic;

namespace PrepaidMini.ModelServer
{
    public class ProductResponse
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string ImageDate { get; set; }
        public string Disclaimer { get; set; }
        public string CountryCode { get; set; }
        public string DialCode { get; set; }
        public string ExtraDetails { get; set; }
        public string CarrierName { get; set; }
        public string Country { get; set; }
        public decimal Fees { get; set; }
        public int FeeType { get; set; }
        public List<decimal> Denominations { get; set; }
        public List<string> BarCodes { get; set; }
        public bool AskPhoneNumber { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
    }
}
