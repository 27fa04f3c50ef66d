/*
 * Holds three two-digit codes, stored as strings, each named by a kind.
 */
namespace PrepaidMini
{
    public static class ExtraDetail
    {
        public const string Nauta = "51";
        public const string Cuballama = "53";
        public const string CuballamaNauta = "54";
    }
}
