/*
 * Holds a toll product's code, its fee and the range of amounts it accepts.
 */
namespace PrepaidMini.Model.Database
{
    /// <summary>
    /// A row of PrepaidDatabase.GetSunPassProduct's query.
    /// </summary>
    public class TollProduct
    {
        public string Code { get; set; }
        public decimal Fee { get; set; }
        public decimal MinAmount { get; set; }
        public decimal MaxAmount { get; set; }
        /// <summary>
        /// Equal to FeeType.Percentage for a percentage fee; any other value is a fixed fee.
        /// </summary>
        public int FeeType { get; set; }
    }
}
