/*
 * Refreshes the merchant identity for this terminal from the update server and stores it. The GET
 * sends the serial number and app version; on success the handler copies the merchant id, terminal
 * id, sales permission and tax onto the shared App.Initializer.Merchant and saves that object to
 * the database.
 */
namespace PrepaidMini
{
    using Database;
    using Model.Prepaid;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    public class MerchantUpdates
    {
        private readonly PrepaidDatabase database;

        public MerchantUpdates(PrepaidDatabase database)
        {
            this.database = database;
        }

        public async Task UpdateMerchantDetails(string serialNumber)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadDataCompleted += (sender, e) =>
                                                    {
                                                        // On an errored response nothing is copied or saved,
                                                        // and the awaited call throws into the outer catch.
                                                        if (e.Error == null)
                                                        {
                                                            var deserializedMerchant = JsonConvert.DeserializeObject<TerminalReleaseDetails>(Encoding.UTF8.GetString(e.Result));
                                                            App.Initializer.Merchant.MerchantId = deserializedMerchant.MerchantId;
                                                            App.Initializer.Merchant.TerminalId = deserializedMerchant.TerminalId;
                                                            // The response field CanReleaseOrders decides
                                                            // whether sales can be executed.
                                                            App.Initializer.Merchant.CanExecuteSales = deserializedMerchant.CanReleaseOrders;
                                                            App.Initializer.Merchant.Tax = deserializedMerchant.Tax;
                                                            database.SaveMerchantDetails(App.Initializer.Merchant);
                                                        }
                                                    };

                    await client.DownloadDataTaskAsync(new Uri(string.Format("{0}/api/merchants/IdentityBySerial/?serialNumber={1}&versionNumber={2}&extraDetails=", "https://updates.example", serialNumber, Version.Number)));
                }
            }
            catch(Exception e)
            {
                // Failures are shown to the user and not rethrown, so the caller's await completes
                // without an exception and the previous merchant details stay in place.
                MessageBox.Show(
                        "Please check your internet connection and try again.\n\n" + string.Format("ERROR: {0}", e.Message),
                        "Network Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
            }
        }
    }
}
