using System;
using System.Collections.Generic;
using SQLite;

namespace PrepaidMini.ModelServer
{
    /// <summary>
    /// A biller as the server sends it and as it is stored. The payment options arrive with it and are stored apart.
    /// </summary>
    public class BPBillerDetail
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string ShortName { get; set; }
        public string LongName { get; set; }
        public string CategoryId { get; set; }
        public decimal Fee { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
        public decimal SenderNameAmountRequired { get; set; }
        public int AccountNumberMinLength { get; set; }
        public int AccountNumberMaxLength { get; set; }
        public DateTime PostingDateTime { get; set; }
        public bool FormFlag { get; set; }
        public bool SenderNameRequired { get; set; }
        public bool CustomerNameRequired { get; set; }
        public bool AddInfoLabel1Required { get; set; }
        public bool AddInfoLabel2Required { get; set; }
        public bool AltLookUpRequired { get; set; }
        public string AddInfoLabel1 { get; set; }
        public string AddInfoLabel2 { get; set; }
        public string AltLookUpLabel { get; set; }
        public string AddInfoLabel1MinLength { get; set; }
        public string AddInfoLabel1MaxLength { get; set; }
        public string AddInfoLabel2MinLength { get; set; }
        public string AddInfoLabel2MaxLength { get; set; }
        public string AltLookUpMinLength { get; set; }
        public string AltLookUpMaxLength { get; set; }

        [Ignore]
        public List<BPBillerPaymentOption> PaymentOptions { get; set; }
    }
}
