/*
 * Keeps a local folder of product images and refreshes them from the server. The constructor
 * builds the folder path and creates the folder. DownloadImages maps every product in the database
 * to "<Code>.png" in that folder and downloads each file from the images API. Each download is
 * cancelled by a one-shot timer, and its file time is set from a response header. IsImageCurrent
 * compares that stored file time with the product's ImageDate.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using PrepaidMini.Extensions;
using PrepaidMini.Database;

namespace PrepaidMini 
{
    /// <summary>
    /// Provides functions for reading the products images from server and store in local computer.
    /// </summary>
    public class ImageUpdates
    {
        private readonly PrepaidDatabase database;
        private readonly string imagesFolder;
        public string ImagePath { get { return imagesFolder; } }

        public ImageUpdates(PrepaidDatabase database, string dataFolder) {
            this.database = database;
            imagesFolder = Path.Combine(dataFolder,App.ImagesFolder);
            // Creating an existing directory does nothing, so building this object again is
            // harmless.
            Directory.CreateDirectory(imagesFolder);
        }

        /// <summary>
        /// Tries to fetch the images from server and store them in local dir
        /// </summary>
        /// <param name="remotePath">Path of the remote image</param>
        /// <param name="localPath">Path for the image to be stored</param>
        /// <param name="timeOut">Task cancelation timeout (default 45 seconds)</param>
        /// <returns>remote path, local path (null on failure) and the error, if any</returns>
        private static async Task<Tuple<string, string, Exception>> DownloadFileAsync(string remotePath, string localPath = null, int timeOut = Time.DownloadTimeout) {
            try {
                if (remotePath == null) throw new ArgumentNullException("Remote Path not specified.");
                if (localPath == null) throw new ArgumentNullException("Local Path not specified.");
                using (var client = new WebClient { CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore) }) {
                    client.DownloadFileCompleted += (sender, e) => {
                        try {
                            // The file's last-write time is set from the X-Image-Date response
                            // header. IsImageCurrent later relies on that time. If the header is
                            // missing or cannot be parsed, only a debug line is written.
                            File.SetLastWriteTime(localPath, 
                                DateTime.Parse((sender as WebClient).ResponseHeaders["X-Image-Date"]));
                        } catch (Exception ex)  {
                            Debug.WriteLine($"ERROR: Could not set image date/time !\n{ex.Message}");
                        }
                    };
                    
                    TimerCallback timerCallback = c => { if ((c as WebClient).IsBusy) (c as WebClient).CancelAsync(); };
                    // The timer fires once after timeOut milliseconds and cancels the download if
                    // it is still running. The awaited download then throws, and the outer catch
                    // turns that into a failed tuple.
                    using (new Timer(timerCallback, client, timeOut, Timeout.Infinite)) 
                        await client.DownloadFileTaskAsync(remotePath, localPath);
                    return new Tuple<string, string, Exception>(remotePath, localPath, null);
                }
            } catch (Exception ex) {
                return new Tuple<string, string, Exception>(remotePath, null, ex);
            }
        }

        /// <summary>
        /// Awaitable task that downloads the new product images, if available.
        /// </summary>
        /// <returns>awaitable task which does not return a value</returns>
        public async Task DownloadImages() {
            var products = database.GetAllProducts();

            // For a product whose Code is "A1", this gives "<imagesFolder>/A1.png". A null product
            // list yields null, which skips the download step.
            var imagesToUpdate = products?.Select(s => Path.Combine(imagesFolder, s.Code + ".png"));

            if (imagesToUpdate != null) {
                await imagesToUpdate.ForEachAsync(s =>
                    DownloadFileAsync(
                        $"{NetworkConstant.Resolve(NetworkConstant.BaseAddress)}/api/images/{Path.GetFileNameWithoutExtension(s)}",
                        s));
            }
        }

        /// <summary>
        /// Determines if an specific product's image is out-dated or not.
        /// </summary>
        /// <param name="product">product that image should be examined</param>
        /// <returns>whether the image is updated or not</returns>
        private bool IsImageCurrent(PrepaidMini.Model.Database.Product product) {
            var path = Path.Combine(imagesFolder, product.Code + ".png");
            if (!File.Exists(path))
                return false;

            // The "s" format gives a sortable local time such as yyyy-MM-ddTHH:mm:ss with no
            // fraction. ImageDate must use exactly that text to count as current.
            var dateString = $"{new FileInfo(path).LastWriteTime:s}";
            return dateString.Equals(product.ImageDate);
        }
    }
}
