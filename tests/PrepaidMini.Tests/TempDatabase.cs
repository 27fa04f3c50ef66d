/*
 * Gives each test instance a fresh PrepaidDatabase in its own temporary folder, a helper that
 * stores a product, and cleanup afterwards. xUnit creates a new instance for every test and
 * disposes it after the test, so tests never share data. SaveProduct stores the product row with
 * its country and carrier ids, then the type-specific row built from a ProductResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrepaidMini.Database;
using PrepaidMini.Model.Database;
using PrepaidMini.ModelServer;

namespace PrepaidMini.Tests
{
    /// <summary>
    /// A PrepaidDatabase in a folder of its own, deleted afterwards.
    /// </summary>
    public abstract class TempDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps repeated or parallel runs from sharing a folder. The
        /// "N" format leaves out the hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PrepaidMiniTests", Guid.NewGuid().ToString("N"));

        protected PrepaidDatabase Database { get; }

        protected TempDatabase()
        {
            Directory.CreateDirectory(folder);
            // The folder is created first so that the database can be opened inside it.
            Database = new PrepaidDatabase(folder);
        }

        /// <summary>
        /// Saves a product of a type as UpdateProducts does, without its App.Initializer image
        /// path. International products default to Mexico, the others to the United States.
        /// </summary>
        protected ProductResponse SaveProduct(string code, ProductType type, string country = null, string countryCode = null, string carrier = "AT&T", string name = null)
        {
            // Only InternationalTopup counts as international, and every other type gets the
            // United States defaults.
            var international = type == ProductType.InternationalTopup;
            var response = new ProductResponse
            {
                Code = code,
                Name = name ?? code,
                Country = country ?? (international ? "Mexico" : "United States"),
                CountryCode = countryCode ?? (international ? "MX" : "US"),
                CarrierName = carrier,
                Fees = 1.5m,
                MinAmount = 5,
                MaxAmount = 100
            };
            // SaveProduct returns the id that SaveProductType needs, so the product row has to be
            // written before the type row.
            var id = Database.SaveProduct(new Product
            {
                Code = code,
                Name = response.Name,
                Fee = response.Fees,
                Type = type,
                CountryCode = response.CountryCode,
                CountryId = Database.InsertCountry(response.Country, response.CountryCode),
                CarrierId = Database.InsertCarrier(carrier)
            });
            Database.SaveProductType(response, id, type);
            return response;
        }

        /// <summary>
        /// Sorting by ordinal makes the result independent of the order the database returns and of
        /// the culture, so "B","A" becomes "A","B".
        /// </summary>
        protected static string[] Codes(IEnumerable<Product> products) => products.Select(x => x.Code).OrderBy(x => x, StringComparer.Ordinal).ToArray();

        public void Dispose()
        {
            // Running the finalizers first lets any file handles still held in the folder be
            // released before the folder is deleted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // A failed delete is ignored so that cleanup never fails a test, and the folder is
            // then left in the temp directory.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
