/*
 * Keeps a local SQLite copy of the prepaid catalogue and related data: products with one detail
 * row each in Toll, LongDistance or Reloads, plus countries, carriers, sales ranking, merchant,
 * cashiers and bill-payment categories, billers and payment options. The constructor opens the
 * connection and creates every table, so a new instance is ready for any call. Server product
 * lists go through UpdateProducts, which get-or-creates carrier and country rows, upserts the
 * Product, ensures its detail row through SaveProductType, then prunes with RemoveMissingProducts.
 * Reads work out a product's kind by joining Product to its detail table. Every database call runs
 * under one static lock shared by all instances.
 */
using PrepaidMini.Extensions;
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.ModelServer;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrepaidMini.Database
{
    public class PrepaidDatabase
    {
        private const string DatabaseName = "PrepaidMini.db3";
        /// <summary>
        /// Static, so two PrepaidDatabase objects on the same process still serialize their
        /// database access through this one monitor.
        /// </summary>
        private static readonly object dataLock = new object();

        public static int SunPassReplenish = 320182;
        public static int SunPassDocument = 320210;

        private readonly SQLiteConnection database;

        private string dataFolder;

        public PrepaidDatabase(string dataFolder)
        {
            this.dataFolder = dataFolder;
            // Joins the caller's folder with the fixed file name, so the folder must already
            // exist. In sqlite-net the second argument is storeDateTimeAsTicks, so false stores
            // DateTime values as text.
            database = new SQLiteConnection(Path.Combine(this.dataFolder, DatabaseName), false);
            // Runs before the table setup. With synchronous OFF, SQLite does not wait for data to
            // reach disk after a write, so a crash or power loss can drop the most recent changes.
            SetSynchronousOff();
            // sqlite-net's CreateTable only creates a table that does not exist yet, and adds
            // missing columns to one that does, so running this on every start keeps stored rows.
            database.CreateTable<Product>();
            database.CreateTable<Country>();
            database.CreateTable<Carrier>();
            database.CreateTable<LongDistance>();
            database.CreateTable<Reloads>();
            database.CreateTable<SalesIndex>();
            database.CreateTable<Merchant>();
            database.CreateTable<Cashier>();
            database.CreateTable<BPCategories>();
            database.CreateTable<BPBillerDetail>();
            database.CreateTable<BPBillerPaymentOption>();
            database.CreateTable<BPBillerPayment>();
            database.CreateTable<Toll>();
        }

        private void SetSynchronousOff()
        {
            lock (dataLock)
            {
                database.Execute("PRAGMA synchronous = OFF");
            }
        }

        /// <summary>
        /// Returns the single stored merchant. On an empty table it inserts a blank Merchant and
        /// returns that, so callers never get null.
        /// </summary>
        public Merchant GetMerchantDetails()
        {
            lock (dataLock)
            {
                var merchant = database.Table<Merchant>().FirstOrDefault();
                if (merchant != null)
                {
                    return merchant;
                }
            }
            // Runs after the lock is released. SaveMerchantDetails takes it again for the insert.
            return SaveMerchantDetails(new Merchant());
        }

        /// <summary>
        /// An ID of 0 marks an object never stored, which is inserted; any other ID updates the row
        /// with that key. The same instance passed in is returned.
        /// </summary>
        public Merchant SaveMerchantDetails(Merchant merchant)
        {
            lock (dataLock)
            {
                if (merchant.ID != 0)
                {
                    database.Update(merchant);
                }
                else
                {
                    database.Insert(merchant);
                }
                return merchant;
            }
        }

        /// <summary>
        /// Get-or-create by exact, case-sensitive name. For a new name it reads the row back after
        /// the insert to learn its ID, so calling twice with "SUNPASS" yields one row and the same
        /// ID both times.
        /// </summary>
        public int InsertCarrier(string carrierName)
        {
            lock (dataLock)
            {
                var carrier = database.Table<Carrier>().FirstOrDefault(x => x.Name.Equals(carrierName));
                if (carrier == null)
                {
                    database.Insert(new Carrier { Name = carrierName });
                    return database.Table<Carrier>().FirstOrDefault(x => x.Name.Equals(carrierName)).ID;
                }
                return carrier.ID;
            }
        }

        public int InsertCountry(string countryName, string countryCode)
        {
            lock (dataLock)
            {
                // Names are compared upper-cased, so "mexico" finds a stored "Mexico". The code is
                // written only on insert, so an existing country keeps its first CountryCode.
                var country = database.Table<Country>().FirstOrDefault(x => x.Name.ToUpper().Equals(countryName.ToUpper()));
                if (country == null)
                {
                    database.Insert(new Country { Name = countryName.Capitalize(), CountryCode = countryCode });
                    // The stored name went through Capitalize, but this lookup also upper-cases
                    // both sides, so it still finds the row just inserted.
                    return database.Table<Country>().FirstOrDefault(x => x.Name.ToUpper().Equals(countryName.ToUpper())).ID;
                }
                return country.ID;
            }
        }

        /// <summary>
        /// Inserts or updates by ID, then returns the ID found by Code. Code is treated as the
        /// product key: if two rows share a code, the first one's ID comes back.
        /// </summary>
        public int SaveProduct(Product product)
        {
            lock (dataLock)
            {
                if (product.ID != 0)
                {
                    database.Update(product);
                }
                else
                {
                    database.Insert(product);
                }

                return database.Table<Product>().FirstOrDefault(x => x.Code.Equals(product.Code)).ID;
            }
        }

        /// <summary>
        /// Ensures the product has one detail row in the table chosen by productType, and returns
        /// that row's ID. An existing row is returned untouched, so min/max amounts from later
        /// server data are not written to it. Types outside the switch return -1 and store nothing.
        /// </summary>
        public int SaveProductType(ProductResponse serverProduct, int productId, ProductType productType)
        {
            lock (dataLock)
            {
                switch (productType)
                {
                    case ProductType.SunPass:
                        var toll = database.Table<Toll>().FirstOrDefault(x => x.ProductID == productId);
                        if (toll == null)
                        {
                            database.Insert(new Toll { ProductID = productId, MinAmount = serverProduct.MinAmount, MaxAmount = serverProduct.MaxAmount });
                            toll = database.Table<Toll>().FirstOrDefault(x => x.ProductID == productId);
                        }
                        return toll.ID;
                    case ProductType.LongDistance:
                        var longDistance = database.Table<LongDistance>().FirstOrDefault(x => x.ProductID == productId);
                        if (longDistance == null)
                        {
                            database.Insert(new LongDistance { ProductID = productId });
                            longDistance = database.Table<LongDistance>().FirstOrDefault(x => x.ProductID == productId);
                        }
                        return longDistance.ID;
                    case ProductType.Pinless:
                    case ProductType.DomesticTopup:
                    case ProductType.InternationalTopup:
                        var reload = database.Table<Reloads>().FirstOrDefault(x => x.ProductID == productId);
                        if (reload == null)
                        {
                            database.Insert(new Reloads
                            {
                                ProductID = productId,
                                MinAmount = serverProduct.MinAmount,
                                MaxAmount = serverProduct.MaxAmount,
                                IsPinless = productType == ProductType.Pinless,
                                IsInternational = productType == ProductType.Pinless ? -1 : Convert.ToInt32(!serverProduct.Country.ToUpper().StartsWith("UNITED STATES"))
                            });
                            reload = database.Table<Reloads>().FirstOrDefault(x => x.ProductID == productId);
                        }
                        return reload.ID;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// Syncs the products of one type with a server list. A new code gets carrier and country
        /// rows and an image path of "&lt;Code&gt;.png" under the image folder. A known code has
        /// its listed fields overwritten but keeps Code, CountryId, CarrierId and ImagePath. Any
        /// exception returns false. Products saved before the failure stay, and pruning is skipped.
        /// </summary>
        public bool UpdateProducts(List<ProductResponse> products, ProductType productType)
        {
            try
            {
                foreach (var product in products)
                {
                    Product databaseProduct = null;
                    // The lock covers only the lookup. The calls after it take the lock
                    // themselves, so other threads can run between one product and the next.
                    lock (dataLock)
                    {
                        databaseProduct = database.Table<Product>().Where(x => x.Code == product.Code).FirstOrDefault();
                    }
                    if (databaseProduct == null)
                    {
                        var carrierId = InsertCarrier(product.CarrierName);
                        var countryId = InsertCountry(product.Country, product.CountryCode);
                        databaseProduct = new Product
                        {
                            Name = product.Name,
                            Code = product.Code,
                            Fee = product.Fees,
                            FeeType = product.FeeType,
                            CountryId = countryId,
                            CarrierId = carrierId,
                            ImageDate = product.ImageDate,
                            DenominationsList = string.Join("|", product.Denominations),
                            BarcodesList = string.Join("|", product.BarCodes),
                            AskPhoneNumber = product.AskPhoneNumber,
                            Type = productType,
                            ImagePath = Path.Combine(App.Initializer.ImageUpdates.ImagePath, product.Code + ".png"),
                            Disclaimer = product.Disclaimer,
                            CountryCode = product.CountryCode,
                            DialCode = product.DialCode,
                            ExtraDetails = product.ExtraDetails
                        };
                    }
                    else
                    {
                        databaseProduct.Name = product.Name;
                        databaseProduct.Fee = product.Fees;
                        databaseProduct.FeeType = product.FeeType;
                        databaseProduct.ImageDate = product.ImageDate;
                        databaseProduct.DenominationsList = string.Join("|", product.Denominations);
                        databaseProduct.BarcodesList = string.Join("|", product.BarCodes);
                        databaseProduct.AskPhoneNumber = product.AskPhoneNumber;
                        databaseProduct.Type = productType;
                        databaseProduct.Disclaimer = product.Disclaimer;
                        databaseProduct.CountryCode = product.CountryCode;
                        databaseProduct.DialCode = product.DialCode;
                        databaseProduct.ExtraDetails = product.ExtraDetails;
                    }
                    // The returned ID is the foreign key the detail row needs, so the product must
                    // be saved before SaveProductType.
                    int productId = SaveProduct(databaseProduct);
                    this.SaveProductType(product, productId, productType);
                }
                // Runs only after every product in the list has been saved, so no listed code is
                // pruned.
                RemoveMissingProducts(products, productType);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception during Product Update: " + ex.Message + ", " + ex.StackTrace);
                return false;
            }
        }

        public bool RemoveMissingProducts(List<ProductResponse> products, ProductType productType)
        {
            // Builds a SQL IN list, doubling single quotes inside codes: codes A1 and O'K give
            // ('A1','O''K'). An empty list gives "()", which SQLite accepts, so every product of
            // that type counts as missing.
            var productCodes = "(" + string.Join(",", products.Select(x => "'" + x.Code.Replace("'", "''") + "'")) + ")";
            try
            {
                lock (dataLock)
                {
                    // Except for SunPass, a product's kind comes from its detail row and the
                    // Reloads flags rather than the Type column, matching how SaveProductType
                    // stored it.
                    switch (productType)
                    {
                        case ProductType.LongDistance:
                            database.Query<Product>(string.Format("delete from Product where id in (select P.id from Product AS P inner join LongDistance AS L on L.ProductID = P.ID where P.Code not in {0})", productCodes));
                            break;
                        case ProductType.Pinless:
                            database.Query<Product>(string.Format("delete from Product where id in (select P.id from Product AS P inner join Reloads as R on R.ProductID = P.ID where R.IsPinless = 1 AND P.Code not in {0})", productCodes));
                            break;
                        case ProductType.DomesticTopup:
                            database.Query<Product>(string.Format("delete from Product where id in (select P.id from Product AS P inner join Reloads as R on R.ProductID = P.ID where R.IsInternational = 0 AND P.Code not in {0})", productCodes));
                            break;
                        case ProductType.InternationalTopup:
                            database.Query<Product>(string.Format("delete from Product where id in (select P.id from Product AS P inner join Reloads as R on R.ProductID = P.ID where R.IsInternational = 1 AND P.Code not in {0})", productCodes));
                            break;
                        case ProductType.SunPass:
                            // SunPass rows are picked by the Type column, bound as its integer
                            // value.
                            database.Query<Product>(string.Format("delete from Product where Type = ? and Code not in {0}", productCodes), (int)ProductType.SunPass);
                            break;
                        default:
                            break;
                    }
                    // Removes detail rows whose product is gone, in all three detail tables
                    // whatever productType was. The Query type argument does not matter, since a
                    // delete returns no rows.
                    database.Query<LongDistance>("delete from LongDistance where ProductId not in (select id from Product)");
                    database.Query<LongDistance>("delete from Reloads where ProductId not in (select id from Product)");
                    database.Query<LongDistance>("delete from Toll where ProductId not in (select id from Product)");

                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error removing products not assigned to profile. Error: {0}", ex.Message);
                return false;
            }
        }

        public IEnumerable<Product> GetAllProducts()
        {
            lock (dataLock)
            {
                // ToList runs the query while the lock is held, so the caller gets a finished list
                // ordered by name.
                return database.Table<Product>().OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Upserts ranking rows keyed by ProductCode. A code with no product yet is stored with
        /// ProductId 0. Rows missing from the list are kept, and an exception returns false,
        /// leaving earlier entries saved.
        /// </summary>
        public bool UpdateSalesIndexes(List<SalesIndexResponse> salesIndex)
        {
            try
            {
                foreach (var index in salesIndex)
                {
                    lock (dataLock)
                    {
                        var product = database.Table<Product>().FirstOrDefault(x => x.Code == index.ProductCode) ?? new Product { ID = 0 };
                        var salesIndexRow = database.Table<SalesIndex>().FirstOrDefault(x => x.ProductCode == index.ProductCode);
                        if (salesIndexRow == null)
                        {
                            database.Insert(new SalesIndex
                            {
                                Index = index.Index,
                                ProductCode = index.ProductCode,
                                ProductName = index.ProductName,
                                ProductId = product.ID
                            });
                        }
                        else
                        {
                            salesIndexRow.Index = index.Index;
                            salesIndexRow.ProductName = index.ProductName;
                            salesIndexRow.ProductId = product.ID;
                            database.Update(salesIndexRow);
                        }

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating sales indexes. Error: {0}", ex.Message);
                return false;
            }
        }

        public IEnumerable<SalesIndex> GetSalesIndexes()
        {
            lock (dataLock)
            {
                // Highest Index first.
                return database.Table<SalesIndex>().OrderByDescending(x => x.Index).ToList();
            }
        }

        public List<Product> GetSalesIndexProduct()
        {
            lock (dataLock)
            {
                // Loads the codes into memory first, so the Contains in the next query becomes an
                // IN over that list. The products come back in table order, not ranking order.
                var productCodes = database.Table<SalesIndex>().ToList().Select(x => x.ProductCode).ToList();
                return database.Table<Product>().Where(x => productCodes.Contains(x.Code)).ToList();
            }
        }

        public IEnumerable<Product> GetReloadProducts(ProductDestination destination)
        {
            lock (dataLock)
            {
                // The destination's integer value is compared with IsInternational, so it must
                // line up with the 0 and 1 written by SaveProductType. Pinless rows are left out
                // by IsPinless = 0.
                return database.Query<Product>("select P.* from Product as P inner join Reloads as R on R.ProductId = P.ID where R.IsInternational == ? and R.IsPinless = 0", (int)destination);
            }
        }

        public IEnumerable<Product> GetPinlessProducts()
        {
            lock (dataLock)
            {
                return database.Query<Product>("select P.* from Product as P inner join Reloads as R on R.ProductId = P.ID where R.IsPinless = 1");
            }
        }

        public IEnumerable<Product> GetLongDistanceProducts()
        {
            lock (dataLock)
            {
                return database.Query<Product>("select P.* from Product as P inner join LongDistance as L on L.ProductId = P.ID");
            }
        }

        /// <summary>
        /// sqlite-net turns Contains into instr, which minds case, so both sides are lowered: the
        /// match ignores ASCII case.
        /// </summary>
        public IEnumerable<Product> GetProductsByName(string productName)
        {
            lock (dataLock)
            {
                return database.Table<Product>()
                    .Where(x => x.Name.ToLower().Contains(productName.ToLower()))
                    .OrderBy(y => y.Name).ToList();
            }
        }

        public IEnumerable<Product> GetProductsInCountryCode(string countryCode)
        {
            lock (dataLock)
            {
                // Exact match on the product's own CountryCode column, ordered by name.
                return database.Table<Product>()
                    .Where(x => x.CountryCode == countryCode)
                    .OrderBy(y => y.Name).ToList();
            }
        }

        public IEnumerable<Country> GetCountriesByName(string countryName)
        {
            lock (dataLock)
            {
                // Unlike GetProductsByName, neither side is lowered here.
                return database.Table<Country>()
                    .Where(x => x.Name.Contains(countryName))
                    .OrderBy(y => y.Name).ToList();
            }
        }

        public IEnumerable<Country> GetCountriesInProducts()
        {
            lock (dataLock)
            {
                // Lists only countries that have a product, matched by country code. Grouping by
                // name gives one row per country when several products match.
                return database.Query<Country>("select c.* from Country as c inner join product as p on p.countryCode = c.CountryCode group by c.name");
            }
        }
        
        public Reloads GetReloadProduct(Product product)
        {
            lock (dataLock)
            {
                // Null when the product has no Reloads row, for example a long-distance or toll
                // product.
                return database.Table<Reloads>().Where(x => x.ProductID == product.ID).FirstOrDefault();
            }
        }

        /// <summary>
        /// Wraps the matching rows with an image path for display. Countries without a code are
        /// dropped, since their flag path is built from it: "MX" gives "/Resources/Flags/mx.png".
        /// An unknown search type returns null.
        /// </summary>
        public IList<SearchItem> GetSearchItems(SearchType itemType, string searchTerm)
        {
            switch (itemType)
            {
                case SearchType.Products:
                    return GetProductsByName(searchTerm).Select(x => new SearchItem { ImagePath = x.ImagePath, Item = x }).ToList();
                case SearchType.Countries:
                    return GetCountriesByName(searchTerm).Where(x => !string.IsNullOrEmpty(x.CountryCode)).Select(x => new SearchItem { ImagePath = string.Format("/Resources/Flags/{0}.png", x.CountryCode.ToLower()), Item = x }).ToList();
                case SearchType.ProductsInCountry:
                    return GetProductsInCountryCode(searchTerm).Select(x => new SearchItem { ImagePath = x.ImagePath, Item = x }).ToList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Null clears the whole table. Otherwise each category is matched by ShortName and updated
        /// or inserted. Stored categories missing from the list stay.
        /// </summary>
        public void SaveBPCategories(IEnumerable<BPCategories> categories)
        {
            lock (dataLock)
            {
                if (categories == null)
                {
                    database.DeleteAll<BPCategories>();
                    return;
                }

                foreach (var category in categories)
                {
                    var id = database.Table<BPCategories>().FirstOrDefault(x => x.ShortName == category.ShortName)?.ID ?? 0;
                    if (id != 0)
                    {
                        // sqlite-net's Update writes by the primary key held in the passed object.
                        database.Update(category);
                    }
                    else
                    {
                        database.Insert(category);
                    }
                }
            }
        }

        /// <summary>
        /// Upserts a biller by ShortName and returns its row ID, read back after the write. Null
        /// returns 0 without touching the table.
        /// </summary>
        public int SaveBPBillerDetails(BPBillerDetail billerDetails)
        {
            if (billerDetails == null)
            {
                return 0;
            }

            lock (dataLock)
            {
                var id = database.Table<BPBillerDetail>().FirstOrDefault(x => x.ShortName.Equals(billerDetails.ShortName))?.ID ?? 0;
                if (id != 0)
                {
                    // Copies the stored ID into the incoming object so Update targets the existing
                    // row and does not miss it.
                    billerDetails.ID = id;
                    database.Update(billerDetails);
                }
                else
                {
                    database.Insert(billerDetails);
                }

                return database.Table<BPBillerDetail>().FirstOrDefault(x => x.ShortName.Equals(billerDetails.ShortName)).ID;
            }
        }

        /// <summary>
        /// Upserts a payment option keyed by ProductId and returns that ProductId, which the caller
        /// stores as PaymentProductId in the link table. Null returns "".
        /// </summary>
        public string SaveBPPaymentOption(BPBillerPaymentOption paymentOption)
        {
            if (paymentOption == null)
            {
                return "";
            }

            lock (dataLock)
            {
                var id = database.Table<BPBillerPaymentOption>().FirstOrDefault(x => x.ProductId == paymentOption.ProductId)?.ID ?? 0;
                if (id != 0)
                {
                    paymentOption.ID = id;
                    database.Update(paymentOption);
                }
                else
                {
                    database.Insert(paymentOption);
                }

                return paymentOption.ProductId;
            }
        }

        /// <summary>
        /// Adds a biller-to-option link only when that exact pair is absent, so repeated saves do
        /// not duplicate it. Returns true for any non-null input, whether or not a row was
        /// inserted.
        /// </summary>
        public bool SaveBPBillerPayment(BPBillerPayment billerPayment)
        {
            if (billerPayment == null)
            {
                return false;
            }

            lock (dataLock)
            {
                var id = database.Table<BPBillerPayment>().FirstOrDefault(x => x.BillerId == billerPayment.BillerId && x.PaymentProductId == billerPayment.PaymentProductId)?.ID ?? 0;
                if (id == 0)
                {
                    database.Insert(billerPayment);
                }

                return true;
            }
        }

        /// <summary>
        /// Clears billers and their links. Payment options and categories stay.
        /// </summary>
        public void RemoveAllBillers()
        {
            lock (dataLock)
            {
                database.DeleteAll<BPBillerDetail>();
                database.DeleteAll<BPBillerPayment>();
            }
        }

        /// <summary>
        /// Null returns false. For each biller, its row is saved first so its ID is known, then
        /// each payment option is saved and linked on a pool thread. Each task is awaited before
        /// the next starts, so options are written one at a time and in order. Any exception
        /// returns false, and billers already written stay.
        /// </summary>
        public async Task<bool> SaveBPBillersList(IEnumerable<BPBillerDetail> billerDetails)
        {
            try
            {
                if (billerDetails == null)
                {
                    return false;
                }

                foreach (var biller in billerDetails)
                {
                    var billerId = SaveBPBillerDetails(biller);
                    foreach (var paymentOption in biller.PaymentOptions)
                    {
                        await Task.Run(() =>
                        {
                            var paymentOptionId = SaveBPPaymentOption(paymentOption);
                            SaveBPBillerPayment(new BPBillerPayment
                            {
                                BillerId = billerId,
                                PaymentProductId = paymentOptionId
                            });
                        });
                    }
                    database.Commit();
                    Thread.Sleep(20);
                }


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Bill payment counts as enabled when at least one category is stored.
        /// </summary>
        public bool IsBillPaymentEnabled()
        {
            lock (dataLock)
            {
                return database.Table<BPCategories>().FirstOrDefault() != null;
            }
        }

        public IEnumerable<BPCategories> GetBPCategories()
        {
            lock (dataLock)
            {
                return database.Table<BPCategories>().ToList();
            }
        }

        public IEnumerable<BPBillerDetail> GetBillersForCategory(string category)
        {
            lock (dataLock)
            {
                // An empty string returns every biller; any other value filters on CategoryId.
                return category == "" ? database.Table<BPBillerDetail>() : database.Table<BPBillerDetail>().Where(x => x.CategoryId == category);
            }
        }

        public IEnumerable<BPBillerPaymentOption> GetPaymentOptionsForBiller(int billerId)
        {
            lock (dataLock)
            {
                // Follows the BPBillerPayment links from the biller to its options, cheapest
                // FeeAmount first.
                return database.Query<BPBillerPaymentOption>("select * from BPBillerPaymentOption as PO inner join BPBillerPayment as BP on BP.PaymentProductId = PO.ProductId where BillerId = ? order by FeeAmount", billerId);
            }
        }

        /// <summary>
        /// Tolls count as enabled when at least one Toll detail row exists.
        /// </summary>
        public bool IsTollsEnabled()
        {
            lock (dataLock)
            {
                return database.Table<Toll>().FirstOrDefault() != null;
            }
        }

        public TollProduct GetSunPassProduct(int productCode)
        {
            lock (dataLock)
            {
                // Only products whose carrier name is exactly 'SUNPASS' and whose Code matches.
                // Returns null when none match.
                return database.Query<TollProduct>("select Code, Fee, FeeType, MinAmount, MaxAmount from Product as P inner join Toll as T on T.ProductID = P.ID inner join Carrier as C on P.CarrierId = C.ID where C.Name = 'SUNPASS' and Code = ? ", productCode).FirstOrDefault();
            }
        }

        /// <summary>
        /// Loads the full cashier list just to test whether it has any entry.
        /// </summary>
        public bool CashiersAvailable()
        {
            return GetAllCashiers().Any();
        }

        public IEnumerable<Cashier> GetAllCashiers()
        {
            lock (dataLock)
            {
                return database.Table<Cashier>().OrderBy(x => x.Name).ToList();
            }
        }

        public Cashier GetCashier(string cashierNumber)
        {
            lock (dataLock)
            {
                // Exact match on Number. With duplicate numbers the first row is returned, and
                // null when none match.
                return database.Table<Cashier>().Where(x => x.Number == cashierNumber).FirstOrDefault();
            }
        }

        public void DeleteCashier(string cashierNumber)
        {
            lock (dataLock)
            {
                // GetCashier takes dataLock again on this thread. Monitor locks are reentrant, so
                // this does not deadlock.
                var cashier = GetCashier(cashierNumber);
                if (cashier != null)
                {
                    database.Delete(cashier);
                }
            }
        }

        /// <summary>
        /// Null returns "" before touching the table. ID 0 inserts, any other ID updates. The
        /// returned Number is the key GetCashier and DeleteCashier look up.
        /// </summary>
        public string SaveCashier(Cashier cashier)
        {
            lock (dataLock)
            {
                if (cashier == null)
                {
                    return "";
                }
                if (cashier.ID != 0)
                {
                    database.Update(cashier);
                }
                else
                {
                    database.Insert(cashier);
                }

                return cashier.Number;
            }
        }
    }
}
