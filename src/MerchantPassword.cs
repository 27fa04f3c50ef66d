/*
 * Checks a merchant password against a remote verification service. The password is POSTed as JSON
 * together with the device identifier.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrepaidMini.ModelServer;

namespace PrepaidMini
{
    public static class MerchantPassword
    {
        /// <summary>
        /// Returns true only when the service replies with status 200. Network errors, non-success
        /// statuses and parse failures all give false.
        /// </summary>
        public static async Task<bool> Verify(string merchantPassword)
        {
            bool isPasswordValid = false;
            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                    client.UploadStringCompleted += (sender, e) => {
                        if (e.Error == null)
                        {
                            PasswordResponse response = JsonConvert.DeserializeObject<PasswordResponse>(e.Result);
                            // The handler runs before the awaited upload returns, so the value is
                            // in place by the return below.
                            isPasswordValid = response.Status == 200;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.PasswordVerification)), "POST",
                        JsonConvert.SerializeObject(new PasswordRequest { SerialNumber = App.Initializer.DeviceIdentifier, MerchantPassword = merchantPassword } )
                    );
                }
                catch (Exception)
                {
                    isPasswordValid = false;
                }

                return isPasswordValid;
            }
        }
    }
}
