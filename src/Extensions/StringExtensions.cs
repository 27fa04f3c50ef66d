using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PrepaidMini.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Upper-cases the first letter of each word and lower-cases the rest: "UNITED STATES"
        /// becomes "United States".
        /// </summary>
        public static string Capitalize(this string value)
        {
            return value == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
        }

        /// <summary>
        /// Reads back the C2 text the pages show, which always has two decimals: its digits are
        /// the amount in cents. A digit typed after "$0.00" gives "$0.005", read as 0.05, so the
        /// amount fills in from the right. "" is 0.
        /// </summary>
        public static decimal ParseCurrency(this string value)
        {
            var digits = new string((value ?? "").Where(char.IsDigit).ToArray());
            return digits.Length == 0 ? 0 : decimal.Parse(digits, CultureInfo.InvariantCulture) / 100;
        }

        /// <summary>
        /// Text that is not a whole number gives 0.
        /// </summary>
        public static int ParseInteger(this string value)
        {
            int.TryParse(value, out int result);
            return result;
        }

        /// <summary>
        /// The MD5 digest of the UTF-8 text, as lower-case hex.
        /// </summary>
        public static string Md5Hash(this string value)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(x => x.ToString("x2")));
            }
        }
    }
}
