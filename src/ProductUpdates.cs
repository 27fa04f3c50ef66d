/*
 * Downloads product lists and sales indexes for the current merchant and hands them to the local
 * database. Both methods make a GET request against the base address, deserialize the UTF-8 JSON
 * reply in the completed handler, and then save on a thread-pool thread. The merchant id is
 * changeable state read at request time. Any failure only shows a network error box.
 */
using PrepaidMini.Database;
using PrepaidMini.ModelServer;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Net;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrepaidMini.Model.Server.Tolls;

namespace PrepaidMini
{
    /// <summary>
    /// Provides the methods to request and receive the products from server.
    /// </summary>
    public class ProductUpdates
    {
        private readonly PrepaidDatabase database;
        /// <summary>
        /// Replaced by UpdateMerchantId. The new value is used only by requests started afterwards.
        /// </summary>
        private int merchantId;

        public ProductUpdates(PrepaidDatabase database, int merchantId)
        {
            this.merchantId = merchantId;
            this.database = database;
        }

        public void UpdateMerchantId(int merchantId)
        {
            this.merchantId = merchantId;
        }

        /// <summary>
        /// Tries to update products including prepaid and digital goods.
        /// </summary>
        /// <param name="productType">Product type</param>
        /// <returns>Awaitable task without return value</returns>
        public async Task UpdateProductType(ProductType productType) {
            try {
                List<ProductResponse> products = null;
                using (var client = new WebClient())
                {
                    //get data from server
                    client.DownloadDataCompleted += (sender, e) => {
                        // When e.Error is set, the awaited download throws, so UpdateProducts is
                        // never reached with stale or null data from a failed request.
                        if (e.Error == null) {
                            products = JsonConvert.DeserializeObject<List<ProductResponse>>(
                                Encoding.UTF8.GetString(e.Result));
                        }
                    };
                    await client.DownloadDataTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.BaseAddress) +
                                                               $"/api/products?merchantId={merchantId}&productType={(int)productType}"));

                    //save the received data
                    await Task.Run(() => {
                        database.UpdateProducts(products, productType);
                    });
                }
            }
            catch (Exception ex) {
                //network error window
                MessageBox.Show("Please check your internet connection and try again.\n\n" +
                    $"ERROR: {ex.Message}", "Network Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Tries to update index product sales from configuration service.
        /// </summary>
        /// <returns>Awaitable task without return value</returns>
        public async Task UpdateSalesIndexes()
        {
            try
            {
                List<SalesIndexResponse> indexes = null;
                using (var client = new WebClient())
                {
                    //get data from server
                    client.DownloadDataCompleted += (sender, e) => {
                        if (e.Error == null) {
                            indexes = JsonConvert.DeserializeObject<List<SalesIndexResponse>>(
                                Encoding.UTF8.GetString(e.Result));
                        }
                    };
                    await client.DownloadDataTaskAsync(new Uri(NetworkConstant.Resolve(NetworkConstant.BaseAddress) +
                                                               $"/api/merchants/IndexByMerchant/?merchantId={merchantId}"));

                    //save the received data
                    await Task.Run(() => {
                        database.UpdateSalesIndexes(indexes);
                    });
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
