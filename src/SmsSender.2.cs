/*
 * Sends a text message through the SMS service and records the outcome in SuccessfullySent and
 * ErrorMessage; demo mode reports success without sending.
 */
using Newtonsoft.Json;
using PrepaidMini.Extensions;
using PrepaidMini.ModelServer;
using System;
using System.Net;
using System.Threading.Tasks;

namespace PrepaidMini
{
    public class SmsSender
    {
        /// <summary>
        /// False until a send succeeds; a reused instance keeps its old results until they are
        /// overwritten.
        /// </summary>
        public bool SuccessfullySent { get; set; }
        public string ErrorMessage { get; set; } = "";

        public async Task Send(string phoneNumber, string textMessage)
        {
            if (App.Initializer.IsInDemoMode)
            {
                SuccessfullySent = true;
                return;
            }

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            SmsResponse smsResponse = JsonConvert.DeserializeObject<SmsResponse>(e.Result);
                            // Only a status of "0" counts as sent; the description is stored
                            // either way.
                            SuccessfullySent = smsResponse.Status == "0";
                            ErrorMessage = smsResponse.Description;
                        }
                    };

                    // The short date string, in the local culture's format, is both sent and
                    // combined with the phone number to form Password through the Md5Hash
                    // extension.
                    string date = DateTime.Now.ToShortDateString();

                    await client.UploadStringTaskAsync(
                        new Uri("https://sms.example/sms/SendSMS/send"),
                        "POST", JsonConvert.SerializeObject(new SmsRequest
                        {
                            Phone = phoneNumber,
                            Text = textMessage,
                            DateTime = date,
                            Password = (phoneNumber + date).Md5Hash()
                        }));
                }
                catch (Exception)
                {
                    // ErrorMessage keeps its previous value on a network failure.
                    SuccessfullySent = false;
                }
            }
        }
    }
}
