/*
 * Sends an email through a remote mail service and records the outcome in two properties instead
 * of returning it. The request is a JSON POST carrying the recipient, the subject, a URL-encoded
 * body and the device identifier. A parsed reply sets the success flag and the message. Any
 * exception only clears the success flag, so ErrorMessage keeps its previous value.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrepaidMini.ModelServer;

namespace PrepaidMini
{
    /// <summary>
    /// Provides the methods to send emails to the user.
    /// </summary>
    public class EmailService
    {
        /// <summary>
        /// Gets or sets a value indicating the success of message sent
        /// </summary>
        public bool SuccessfullySent { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating the error of message sent
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Tries to send an e-mail via calling remote server.
        /// </summary>
        /// <param name="to">Receipt to send e-mail</param>
        /// <param name="subject">Mail Subject</param>
        /// <param name="body">Mail Body</param>
        /// <returns>Indicates the state of task, whether it is completed or not</returns>
        public async Task Send(string to, string subject, string body)
        {
            //stop all actions in demo mode
            if (App.Initializer.IsInDemoMode) {
                SuccessfullySent = true;
                return;
            }

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");

                    client.UploadStringCompleted += (sender, e) => {
                        if (e.Error == null)
                        {
                            CommandResponse response = JsonConvert.DeserializeObject<CommandResponse>(e.Result);
                            // Success means the reply's Status is exactly 200. ErrorMessage is
                            // copied from the reply either way.
                            SuccessfullySent = response.Status == 200;
                            ErrorMessage     = response.ErrorMessage;
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.EmailSender)), "POST",
                        JsonConvert.SerializeObject(new EmailRequest { To = to, Subject = subject, Body = WebUtility.UrlEncode(body),
                            SerialNumber = App.Initializer.DeviceIdentifier } )
                    );
                }
                catch (Exception)
                {
                    SuccessfullySent = false;
                }
            }
        }
    }
}
