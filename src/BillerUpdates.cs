/*
 * Fetches bill-payment categories and billers for one merchant from the bill-payment service, and
 * writes them into the local database. Each call opens its own WebClient and POSTs form-encoded
 * data with the merchant id. A handler on the completed event parses the reply before the awaited
 * upload returns. The merchant id is changeable state that is read at request time.
 * UpdateMerchantId therefore affects only requests started after it is called.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using PrepaidMini.Database;
using PrepaidMini.ModelServer;
using System.Net;
using System.Threading;

namespace PrepaidMini
{
    /// <summary>
    /// Provides the methods to request and receive the configuration about biller updates.
    /// </summary>
    public class BillerUpdates
    {
        private readonly PrepaidDatabase database;
        /// <summary>
        /// Can be replaced through UpdateMerchantId, so it is not readonly.
        /// </summary>
        private int merchantId;
        public BillerUpdates(PrepaidDatabase database, int merchantId)
        {
            this.merchantId = merchantId;
            this.database = database;
        }

        /// <summary>
        /// Changes the merchant id of the instance
        /// </summary>
        /// <param name="merchantId">new merchant id</param>
        public void UpdateMerchantId(int merchantId)
        {
            this.merchantId = merchantId;
        }

        /// <summary>
        /// Updates the categories from the server on Extra Services tab
        /// </summary>
        /// <returns>Awaitable with the categories received from the server</returns>
        public async Task<IEnumerable<BPCategories>> UpdateCategories()
        {
            // Stays null when the request fails. In that case null is both saved and returned.
            BPResponse<BPCategories> response = null;

            using (var client = new WebClient())
            {
                try
                {
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                    //get data from server
                    client.UploadStringCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            response = JsonConvert.DeserializeObject<BPResponse<BPCategories>>(e.Result);
                        }
                    };
                    await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.BillPaymentAddress) + "/GetBillPaymentCategories"), "POST",
                        $"MerchantId={merchantId}");

                    //save the received data
                    await Task.Run(() =>
                    {                        
                        database.SaveBPCategories(null);
                        database.SaveBPCategories(response?.Data);
                    });
                }
                catch (Exception ex)
                {
                    //network error window
                    MessageBox.Show("Please check your internet connection and try again.\n\n" +
                        $"ERROR: {ex.Message}", "Network Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            // Returns null after any failure, because the catch only shows a message box.
            return response?.Data;
        }

        //called by extra service button click
        public async Task<Exception> DownloadBillerAsync(BPCategories category, int timeOut = Time.DownloadTimeout)
        {
            Exception error = null;
            // Starts as a completed task so that the await below is harmless when no save was
            // started.
            Task saving = Task.CompletedTask;
            using (WebClient client = new WebClient())
            {
                client.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

                //get data from server; the save is awaited below, before the method returns
                client.UploadStringCompleted += (sender, e) =>
                {
                    // A cancelled request comes from the timeout below. The awaited upload then
                    // throws, and the catch returns that exception instead.
                    if (e.Cancelled) return;
                    if (e.Error == null)
                    {
                        try
                        {
                            BPResponse<BPBillerDetail> response = JsonConvert.DeserializeObject<BPResponse<BPBillerDetail>>(e.Result);
                            // A reply that arrives but carries a non-200 status is turned into an
                            // exception. This sends it through the same error path and message box
                            // as a parse failure.
                            if (response.Status != 200)
                            {
                                throw new Exception(response.ErrorMessage);
                            }
                            // Only the task is stored here; it is awaited after the client is
                            // disposed, so save errors surface from that await.
                            saving = database.SaveBPBillersList(response?.Data);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                            //network error window
                            MessageBox.Show("There was an error during this operation.\n\n" +
                                $"ERROR: {ex.Message}", "Network Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                };

                //cancel the request when it takes too long
                TimerCallback timerCallback = c => { if ((c as WebClient).IsBusy) (c as WebClient).CancelAsync();  };
                // Disposing the timer when the block exits stops it from firing after the request
                // has finished.
                using (new Timer(timerCallback, client, timeOut, Timeout.Infinite))
                {
                    try
                    {
                        // The form body sends the category's ShortName as CategoryId. For a
                        // ShortName of "X", the body ends in "&CategoryId=X".
                        await client.UploadStringTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.BillPaymentAddress) + "/GetBillersByCategory"), "POST",
                            $"MerchantId= {merchantId}&CategoryId={category.ShortName}");
                    }
                    catch (Exception ex)
                    {
                        return ex;
                    }
                }
            }
            // Awaited here so that callers see the data stored before the method reports success.
            await saving;
            return error;
        }
    }
}
