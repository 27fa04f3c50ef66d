/*
 * Fetches bill-payment categories and, per category, a biller list from a remote service with
 * form-encoded POSTs, then saves them through the database. Each call subscribes a completed
 * handler before uploading, and that handler parses the JSON into a captured local. Failures are
 * shown in message boxes; the biller download also returns its exception, or null on success.
 */
namespace PrepaidMini
{
    using Database;
    using ModelServer;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;

    public class BillerUpdates
    {
        private readonly PrepaidDatabase database;

        /// <summary>
        /// Not readonly: UpdateMerchantId replaces it, and each request sends the value current
        /// when it starts.
        /// </summary>
        private int merchantId;

        public BillerUpdates(PrepaidDatabase database, int merchantId)
        {
            this.merchantId = merchantId;
            this.database = database;
        }

        public void UpdateMerchantId(int merchantId)
        {
            this.merchantId = merchantId;
        }

        /// <summary>
        /// Returns the categories, or null when the upload fails or the response carries no Data.
        /// </summary>
        public async Task<System.Collections.Generic.IEnumerable<BPCategories>> UpdateCategories()
        {
            BPResponse<BPCategories> result = null;

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                    // Assigns result only for an error-free upload; on error the awaited task
                    // faults and the catch runs.
                    client.UploadStringCompleted += (sender, e) =>
                                                    {
                                                        if (e.Error == null)
                                                        {
                                                            result = JsonConvert.DeserializeObject<BPResponse<BPCategories>>(e.Result);
                                                        }
                                                    };

                    await client.UploadStringTaskAsync(new Uri(string.Format("{0}/GetBillPaymentCategories", "https://services.example/api/billpayment")), "POST", string.Format("MerchantId={0}", this.merchantId));
                    // Runs on a thread-pool thread; the null call always precedes the call with
                    // the list, and both run even when result is null.
                    await Task.Run(() =>
                               {
                                   database.SaveBPCategories(null);
                                   database.SaveBPCategories(result?.Data);
                               });
                }
                catch (Exception e)
                {
                    // Network and save failures land here; the method still returns result?.Data
                    // afterwards.
                    MessageBox.Show(
                        "Please check your internet connection and try again.\n\n" + string.Format("ERROR: {0}", e.Message),
                        "Network Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }

            return result?.Data;
        }

        /// <summary>
        /// Returns null on success, the upload's exception on failure or timer cancellation, or the
        /// exception from the handler for a non-200 status or bad JSON.
        /// </summary>
        public async Task<Exception> DownloadBillerAsync(BPCategories category, int timeOut = Time.DownloadTimeout)
        {
            Exception error = null;
            // Already complete, so the final await costs nothing when no save starts; replaced by
            // the save task on a good response.
            Task saving = Task.CompletedTask;
            using (var client = new WebClient())
            {
                client.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                client.UploadStringCompleted += (sender, e) =>
                                                {
                                                    // On timer cancellation the awaited upload throws
                                                    // instead, and the method returns that exception.
                                                    if (e.Cancelled)
                                                    {
                                                        return;
                                                    }

                                                    if (e.Error == null)
                                                    {
                                                        try
                                                        {
                                                            var result = JsonConvert.DeserializeObject<BPResponse<BPBillerDetail>>(e.Result);
                                                            // A non-200 status becomes an exception with the
                                                            // server's message, sharing the parse-failure path.
                                                            if (result.Status != 200)
                                                            {
                                                                throw new Exception(result.ErrorMessage);
                                                            }

                                                            saving = database.SaveBPBillersList(result?.Data);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // Returned to the caller; unlike this one, upload
                                                            // exceptions are not shown to the user.
                                                            error = ex;
                                                            MessageBox.Show(
                                                                "There was an error during this operation.\n\n" + string.Format("ERROR: {0}", ex.Message),
                                                                "Network Error",
                                                                MessageBoxButton.OK,
                                                                MessageBoxImage.Error);
                                                        }
                                                    }
                                                };

                TimerCallback timerCallback = c =>
                    {
                        if ((c as WebClient).IsBusy)
                        {
                            (c as WebClient).CancelAsync();
                        }
                    };
                // One-shot timer firing after timeOut milliseconds; it cancels the client only if
                // still busy, and disposing it after the upload stops it firing later.
                using (new Timer(timerCallback, client, timeOut, Timeout.Infinite))
                {
                    try
                    {
                        await client.UploadStringTaskAsync(new Uri(string.Format("{0}/GetBillersByCategory", "https://services.example/api/billpayment")), "POST", string.Format("MerchantId= {0}&CategoryId={1}", this.merchantId, category.ShortName));
                    }
                    catch (Exception e)
                    {
                        return e;
                    }
                }
            }

            // Waits, after the client is disposed, for the save started in the handler.
            await saving;
            return error;
        }
    }
}
