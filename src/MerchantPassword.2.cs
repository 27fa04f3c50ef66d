/*
 * Asks the remote merchant service whether a password is valid for this device, sending both in a
 * JSON POST.
 */
namespace PrepaidMini
{
    using Extensions;
    using ModelServer;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Threading.Tasks;

    public static class MerchantPassword
    {
        /// <summary>
        /// Returns true only when the request completes without error and the response status is
        /// 200; every network, HTTP or other exception yields false.
        /// </summary>
        public static async Task<bool> Verify(string merchantPassword)
        {
            var isPasswordValid = false;
            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    // The handler is the only place that can set the flag to true; an errored
                    // response leaves it false.
                    client.UploadStringCompleted += (sender, e) =>
                                                    {
                                                        if (e.Error == null)
                                                        {
                                                            var result = JsonConvert.DeserializeObject<PasswordResponse>(e.Result);
                                                            isPasswordValid = result.Status == 200;
                                                        }
                                                    };

                    // The device identifier goes along as SerialNumber, so validation is tied to
                    // this terminal.
                    await client.UploadStringTaskAsync(new Uri("https://services.example/api/Merchant/ValidateBySerial"), "POST", JsonConvert.SerializeObject(new PasswordRequest()
                    {
                        MerchantPassword = merchantPassword,
                        SerialNumber = App.Initializer.DeviceIdentifier
                    }));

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
