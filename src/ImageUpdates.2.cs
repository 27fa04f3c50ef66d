/*
 * Keeps a local folder of product images named after each product code and refreshes it from an
 * image server. DownloadImages builds one local path per product and feeds each to
 * DownloadFileAsync, which bypasses HTTP caching, stamps the file's write time from a response
 * header and cancels a slow transfer. IsImageCurrent compares that stamped time with the product's
 * stored image date.
 */
namespace PrepaidMini
{
    using Database;
    using Extensions;
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Cache;
    using System.Threading;
    using System.Threading.Tasks;
    using EnumerableExtensions = Extensions.EnumerableExtensions;

    public class ImageUpdates
    {
        private readonly PrepaidDatabase database;
        private readonly string imagesFolder;

        public string ImagePath
        {
            get { return imagesFolder; }
        }

        public ImageUpdates(PrepaidDatabase database, string dataFolder)
        {
            this.database = database;
            this.imagesFolder = Path.Combine(dataFolder, App.ImagesFolder);
            Directory.CreateDirectory(this.imagesFolder);
        }

        /// <summary>
        /// Never throws: the tuple holds remote path, local path and null on success, or remote
        /// path, null and the exception on failure, including a missing path or a timeout
        /// cancellation.
        /// </summary>
        private static async Task<Tuple<string, string, Exception>> DownloadFileAsync(string remotePath, string localPath = null, int timeOut = Time.DownloadTimeout)
        {
            try
            {
                if (remotePath == null)
                {
                    throw new ArgumentNullException("Remote Path not specified.");
                }
                if (localPath == null)
                {
                    throw new ArgumentNullException("Local Path not specified.");
                }

                using (var client = new WebClient { CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) })
                {
                    client.DownloadFileCompleted += (s, e) =>
                                                    {
                                                        try
                                                        {
                                                            // A missing or unparsable X-Image-Date header is
                                                            // swallowed, leaving the write time the download
                                                            // produced.
                                                            File.SetLastWriteTime(localPath, DateTime.Parse((s as WebClient).ResponseHeaders["X-Image-Date"]));
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    };

                    TimerCallback timerCallback = c =>
                    {
                        if ((c as WebClient).IsBusy)
                        {
                            (c as WebClient).CancelAsync();
                        }
                    };
                    // One-shot timer; if the download is still running after timeOut milliseconds
                    // it is cancelled and the await throws.
                    using (new Timer(timerCallback, client, timeOut, Timeout.Infinite))
                    {
                        await client.DownloadFileTaskAsync(remotePath, localPath);
                    }
                    return new Tuple<string, string, Exception>(remotePath, localPath, null);
                }
            }
            catch (Exception e)
            {
                return new Tuple<string, string, Exception>(remotePath, null, e);
            }
        }

        public async Task DownloadImages()
        {
            // For a product with code A1 the local path is imagesFolder/A1.png, and the request
            // below asks for .../api/images/A1 because the extension is stripped again.
            var fullPath = database.GetAllProducts()?.Select(s => Path.Combine(this.imagesFolder, s.Code + ".png"));
            if (fullPath != null)
            {
                await fullPath.ForEachAsync(
                    s => DownloadFileAsync(string.Format("{0}/api/images/{1}", "https://updates.example", Path.GetFileNameWithoutExtension(s)), s, Time.DownloadTimeout));
            }
        }

        private bool IsImageCurrent(Model.Database.Product product)
        {
            var fullPath = Path.Combine(this.imagesFolder, product.Code + ".png");
            if (!File.Exists(fullPath))
            {
                return false;
            }

            // The write time is formatted with the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss,
            // local time, no fraction) and compared to ImageDate as an exact string, so any other
            // format or time zone in ImageDate counts as not current.
            return string.Format("{0:s}", new FileInfo(fullPath).LastWriteTime).Equals(product.ImageDate);
        }
    }
}
