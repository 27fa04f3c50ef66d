/*
 * Defines constant version parts for the app. Number is sent as versionNumber when the merchant
 * details are requested.
 */
namespace PrepaidMini
{
    /// <summary>
    /// Provides the version for the assembly.
    /// </summary>
    public static class Version
    {
        public const int    Hi      = 0;
        public const int    Lo      = 1;
        public const decimal Number = 0.10m;
    }
}
