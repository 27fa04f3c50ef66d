/*
 * Declares fixed version values: two integer parts and a decimal number.
 */
namespace PrepaidMini
{
    public static class Version
    {
        public const int Hi = 0;
        public const int Lo = 1;
        public static readonly decimal Number = 0.10m;
    }
}
