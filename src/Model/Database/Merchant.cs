/*
 * Table row for the merchant's identity and sale settings, mapped through sqlite-net attributes; a
 * new instance starts with the default values shown.
 */
using System;
using System.Diagnostics;
using SQLite;

namespace PrepaidMini.Model.Database
{
    public class Merchant
    {
        /// <summary>
        /// SQLite assigns this key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [NotNull]
        public int MerchantId { get; set; } = 834;

        [NotNull]
        public int TerminalId { get; set; } = 10000642;

        [NotNull]
        public int CanExecuteSales { get; set; } = 0;

        [NotNull]
        public DateTime LastUpdate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Hidden from debugger views; Tax reads and writes it unchanged.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal tax = 0;
        public decimal Tax
        {
            get { return this.tax; }
            set { this.tax = value; }
        }
    }
}
