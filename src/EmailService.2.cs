/*
 * Sends an email through a remote receipt service as a JSON POST and reports the outcome through
 * two properties rather than a return value. In demo mode no request is made and the send counts
 * as successful.
 */
namespace PrepaidMini
{
    using ModelServer;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Threading.Tasks;

    public class EmailService
    {
        public bool SuccessfullySent { get; set; }

        public string ErrorMessage { get; set; }

        public async Task Send(string to, string subject, string body)
        {
            if (App.Initializer.IsInDemoMode)
            {
                this.SuccessfullySent = true;
                return;
            }

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json");
                    client.UploadStringCompleted += (sender, e) =>
                                                    {
                                                        if (e.Error == null)
                                                        {
                                                            var result = JsonConvert.DeserializeObject<CommandResponse>(e.Result);
                                                            // Success means the response status is exactly 200;
                                                            // the server's error message is copied either way.
                                                            this.SuccessfullySent = result.Status == 200;
                                                            this.ErrorMessage = result.ErrorMessage;
                                                        }
                                                    };

                    // The body is URL-encoded before it is placed in the JSON payload, while
                    // subject and recipient go in as given.
                    await client.UploadStringTaskAsync(new Uri("https://services.example/api/ReceiptServices/SendEmail"), "POST", JsonConvert.SerializeObject(new EmailRequest()
                    {
                        Body = WebUtility.UrlEncode(body),
                        SerialNumber = App.Initializer.DeviceIdentifier,
                        Subject = subject,
                        To = to
                    }));
                }
                catch (Exception)
                {
                    // A failed request sets only SuccessfullySent; ErrorMessage keeps its previous
                    // value.
                    this.SuccessfullySent = false;
                }
            }
        }
    }
}
