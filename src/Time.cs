/*
 * Groups integer timing settings as constants, so each value is compiled into the code that reads
 * it.
 */
namespace PrepaidMini
{
    public static class Time
    {
        public const int DailyUpdate = 12;
        public const int StartupUpdate = 48;
        public const int Timeout = 120;
        public const int Updater = 1;
        public const int DownloadTimeout = 45000;
    }
}
