// Stand-in for HockeySDK.WPF's HockeyClient (not served by NuGet). There is no crash or update
// service to reach: nothing is sent and no update is ever offered.
using System.Threading.Tasks;

namespace Microsoft.HockeyApp
{
    public class HockeyClient
    {
        public static HockeyClient Current { get; } = new HockeyClient();

        public HockeyClient Configure(string appId)
        {
            return this;
        }

        public HockeyClient SetContactInfo(string userName, string email)
        {
            return this;
        }

        public Task SendCrashesAsync()
        {
            return Task.CompletedTask;
        }

        public Task<bool> CheckForUpdatesAsync()
        {
            return Task.FromResult(false);
        }
    }
}
