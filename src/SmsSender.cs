/*
 * Sends a text message through a remote SMS service and records the outcome in two properties. The
 * JSON request carries the phone number, the text, today's short date and a Password field. That
 * field is the Md5Hash of the phone number followed by that date. Success is judged by the
 * service's status string. Any exception stores its message and clears the success flag.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrepaidMini.ModelServer;
using PrepaidMini.Extensions;

namespace PrepaidMini
{
    /// <summary>
    /// Provides methods to send short messages to the user.
    /// </summary>
    public class SmsSender
    {
        /// <summary>
        /// Gets or sets a value indicating the success of message sent
        /// </summary>
        public bool SuccessfullySent { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating the error of message sent
        /// </summary>
        public string ErrorMessage { get; set; } = "";

        /// <summary>
        /// Tries to send an SMS to user via the remote SMS service.
        /// </summary>
        /// <param name="phoneNumber">Message receiver</param>
        /// <param name="textMessage">Message body</param>
        /// <returns>Task indicating the state of job, completed or not</returns>
        public async Task Send(string phoneNumber, string textMessage)
        {
            //stop all actions in demo mode
            if (App.Initializer.IsInDemoMode)
            {
                SuccessfullySent = true;
                return;
            }

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            SmsResponse response = JsonConvert.DeserializeObject<SmsResponse>(e.Result);
                            // This service reports success with the string "0", not with 200 as
                            // the other services here do.
                            SuccessfullySent = response.Status == "0";
                            ErrorMessage = response.Description;
                        }
                    };

                    // The short date uses the machine's culture and is computed once. The same
                    // text is therefore both sent as DateTime and hashed into Password.
                    var dateTimeToSend = DateTime.Now.ToShortDateString();
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.SmsSender)),
                        "POST",
                        JsonConvert.SerializeObject(new SmsRequest {
                            Phone = phoneNumber,
                            Text = textMessage,
                            DateTime = dateTimeToSend,
                            Password = (phoneNumber + dateTimeToSend).Md5Hash()
                        })
                    );
                }
                catch (Exception ex)
                {
                    SuccessfullySent = false;
                    ErrorMessage = ex.Message;
                }
            }
        }
    }
}
