/*
 * Loads the merchant's identity and settings for this device from the configuration service. The
 * request is a GET keyed by serial number, which also sends the app's Version.Number. The reply is
 * copied into the shared App.Initializer.Merchant object and persisted through the database. Any
 * failure shows a network error box and leaves the merchant unchanged.
 */
using PrepaidMini.Database;
using PrepaidMini.Model.Prepaid;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net;
using System.Windows;
using System.Threading.Tasks;

namespace PrepaidMini
{
    /// <summary>
    /// Provides the methods to request and receive the configuration from server.
    /// </summary>
    public class MerchantUpdates
    {
        private readonly PrepaidDatabase database;

        public MerchantUpdates(PrepaidDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Tries to receive the merchant config by its serial number from configuration service
        /// </summary>
        /// <param name="serialNumber">Device serial number</param>
        /// <returns>Awaitable task with no return value</returns>
        public async Task UpdateMerchantDetails(string serialNumber)
        {
            try
            {
                using (var client = new WebClient())
                {
                    // Runs before the awaited download returns. A failed request skips this
                    // handler, and the await then throws into the catch below.
                    client.DownloadDataCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            var details = JsonConvert.DeserializeObject<TerminalReleaseDetails>(
                                Encoding.UTF8.GetString(e.Result));
                            // Four fields of the shared merchant object are overwritten in place,
                            // and the whole object is then saved. Other code holding
                            // App.Initializer.Merchant sees the new values immediately.
                            App.Initializer.Merchant.MerchantId = details.MerchantId;
                            App.Initializer.Merchant.TerminalId = details.TerminalId;
                            App.Initializer.Merchant.CanExecuteSales = details.CanReleaseOrders;
                            App.Initializer.Merchant.Tax = details.Tax;
                            database.SaveMerchantDetails(App.Initializer.Merchant);
                        }
                    };
                    // The query ends with an empty extraDetails parameter. With Version.Number
                    // 0.10, the version part reads "&versionNumber=0.10".
                    await client.DownloadDataTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.BaseAddress) +
                                                           $"/api/merchants/IdentityBySerial/?serialNumber={serialNumber}" +
                                                           $"&versionNumber={Version.Number}" +
                                                           $"&extraDetails="));
                }
            }
            catch (Exception ex)
            {
                //network error window
                MessageBox.Show("Please check your internet connection and try again.\n\n" +
                    $"ERROR: {ex.Message}", "Network Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
