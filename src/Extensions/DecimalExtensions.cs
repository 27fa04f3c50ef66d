namespace PrepaidMini.Extensions
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// The C2 text the pages show, which ParseCurrency reads back.
        /// </summary>
        public static string FormatCurrency(this decimal value)
        {
            return value.ToString("C2");
        }
    }
}
