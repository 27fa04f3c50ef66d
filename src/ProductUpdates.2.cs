/*
 * Downloads product lists per product type and the merchant's sales indexes from the update server
 * and writes them to the local database. Each call uses its own web client, parses the JSON body
 * in the completion handler, then stores the result on a worker thread. Any failure is shown in a
 * message box and swallowed, so callers go on with their next step.
 */
using Newtonsoft.Json;
using PrepaidMini.Database;
using PrepaidMini.ModelServer;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace PrepaidMini
{
    public class ProductUpdates
    {
        readonly PrepaidDatabase database;
        /// <summary>
        /// Not readonly: UpdateMerchantId replaces it when the merchant changes, and later requests
        /// use the new id.
        /// </summary>
        int merchantId;

        public ProductUpdates(PrepaidDatabase database, int merchantId)
        {
            this.merchantId = merchantId;
            this.database = database;
        }

        public void UpdateMerchantId(int merchantId)
        {
            this.merchantId = merchantId;
        }

        public async Task UpdateProductType(ProductType productType)
        {
            try
            {
                List<ProductResponse> products = null;
                using (WebClient client = new WebClient())
                {
                    client.DownloadDataCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            var result = Encoding.UTF8.GetString(e.Result);
                            // Stays null when the completion handler sees an error; the awaited
                            // download then throws and the catch reports it.
                            products = JsonConvert.DeserializeObject<List<ProductResponse>>(result);
                        }
                    };
                    // The product type is sent as its integer enum value.
                    await client.DownloadDataTaskAsync(new Uri(string.Format("{0}/api/products?merchantId={1}&productType={2}", "https://update.example", merchantId, (int)productType)));
                    // The database update runs on a worker thread and receives both the list and
                    // the product type.
                    await Task.Run(() => database.UpdateProducts(products, productType));
                }
            }
            catch(Exception exc)
            {
                MessageBox.Show("Please check your internet connection and try again." + "\n\n" + $"ERROR: {exc.Message}",
                    "Network Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public async Task UpdateSalesIndexes()
        {
            try
            {
                List<SalesIndexResponse> indexes = null;
                using (WebClient client = new WebClient())
                {
                    client.DownloadDataCompleted += (sender, e) =>
                    {
                        if (e.Error == null)
                        {
                            var result = Encoding.UTF8.GetString(e.Result);
                            indexes = JsonConvert.DeserializeObject<List<SalesIndexResponse>>(result);
                        }
                    };
                    // Same request pattern as UpdateProductType, keyed only by merchant id.
                    await client.DownloadDataTaskAsync(new Uri(string.Format("{0}/api/merchants/IndexByMerchant/?merchantId={1}", "https://update.example", merchantId)));
                    await Task.Run(() => database.UpdateSalesIndexes(indexes));
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Please check your internet connection and try again." + "\n\n" + $"ERROR: {exc.Message}",
                    "Network Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
