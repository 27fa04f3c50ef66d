using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;
using PrepaidMini.Model.Database;
using System.Linq;
using PrepaidMini.ModelServer;
using PrepaidMini.Model.Prepaid;
using System.Diagnostics;
using PrepaidMini.Extensions;
using System.Threading;
using System.IO;

namespace PrepaidMini.Database
{
	public class PrepaidDatabase
	{
		private const string DatabaseName = "PrepaidMini.db3";
		private readonly SQLiteConnection database;

		public static int SunPassReplenish = 320182;
		public static int SunPassDocument = 320210;

		/// <summary>
		/// Prevents the database from having deadlocks on the table locks
		/// </summary>
		private static readonly object dataLock = new object();
		private string dataFolder;

		public PrepaidDatabase (string dataFolder)
		{
			this.dataFolder = dataFolder;
			// The second argument of sqlite-net stores DateTime values as text rather than ticks.
			database = new SQLiteConnection (Path.Combine (this.dataFolder, DatabaseName), false);

			// Must run before any table work. With synchronous OFF, SQLite does not wait for
			// writes to reach the disk, so the most recent writes can be lost on a power failure.
			SetSynchronousOff ();

			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Product> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Country> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Carrier> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<LongDistance> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Reloads> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<SalesIndex> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Merchant> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Cashier> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<BPCategories> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<BPBillerDetail> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<BPBillerPaymentOption> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<BPBillerPayment> ();
			/// Only use this when you know the class signature hasn't been modified
			database.CreateTable<Toll> ();
		}

		private void SetSynchronousOff()
		{
			lock (dataLock) {
				database.Execute ("PRAGMA synchronous = OFF");
			}
		}

		/// <summary>
		/// This ensures that there is always a merchant name for the database.
		/// </summary>
		/// <returns>The merchant details.</returns>
		public Merchant GetMerchantDetails ()
		{
			lock (dataLock) {
				var merchant = database.Table<Merchant> ().FirstOrDefault ();

				if (merchant != null) {
					return merchant;
				}
			}

			// Called outside the lock because SaveMerchantDetails takes it itself. A blank
			// merchant is stored, so later calls find a row.
			return SaveMerchantDetails (new Merchant ());
		}

		public Merchant SaveMerchantDetails (Merchant merchant)
		{
			lock (dataLock) {
				// An ID of 0 marks a record that has never been stored. The same rule applies to
				// products and cashiers.
				if (merchant.ID != 0) {
					database.Update (merchant);
				} else {
					database.Insert (merchant);
				}
				return merchant;
			}
		}

		public int InsertCarrier (string carrierName)
		{
			lock (dataLock) {

				var carrier = database.Table<Carrier> ().FirstOrDefault (x => x.Name.Equals (carrierName));

				if (carrier == null) {
					// Add the unique carrier, and return the id
					database.Insert (new Carrier {
						Name = carrierName,
					});
					// The carrier is read back by name to get its generated ID. Country and
					// product saves do the same.
					return database.Table<Carrier> ().FirstOrDefault (x => x.Name.Equals (carrierName)).ID;
				}

				return carrier.ID;
			}
		}

		public int InsertCountry (string countryName, string countryCode)
		{
			lock (dataLock) {

				// Countries are matched case-insensitively, so "MEXICO" and "mexico" resolve to
				// one row. Carriers, by contrast, are matched on the exact name.
				var country = database.Table<Country> ().FirstOrDefault (x => x.Name.ToUpper ().Equals (countryName.ToUpper ()));

				if (country == null) {
					// Add the unique country, and return the id
					database.Insert (new Country {
						Name = countryName.Capitalize (),
						CountryCode = countryCode
					});
					return database.Table<Country> ().FirstOrDefault (x => x.Name.ToUpper ().Equals (countryName.ToUpper ())).ID;
				}

				return country.ID;
			}
		}

		public int SaveProduct (Product product)
		{
			lock (dataLock) {
				if (product.ID != 0) {
					database.Update (product);
				} else {
					database.Insert (product);
				}
				// The ID is read back by Code, so Code acts as the product key. If two rows share
				// a code, the first one's ID is returned.
				return database.Table<Product> ().FirstOrDefault (x => x.Code.Equals (product.Code)).ID;
			}
		}

		public int SaveProductType (ProductResponse serverProduct, int productId, ProductType productType)
		{
			lock (dataLock) {
				switch (productType) {
					case ProductType.SunPass:
						var tollProduct = database.Table<Toll> ().FirstOrDefault (x => x.ProductID == productId);

						if (tollProduct == null) {
							database.Insert (new Toll {
								ProductID = productId,
								MinAmount = serverProduct.MinAmount,
								MaxAmount = serverProduct.MaxAmount
							});
							tollProduct = database.Table<Toll> ().FirstOrDefault (x => x.ProductID == productId);
						}
						return tollProduct.ID;
					case ProductType.LongDistance:
						var longProduct = database.Table<LongDistance> ().FirstOrDefault (x => x.ProductID == productId);
						if (longProduct == null) {
							database.Insert (new LongDistance {
								ProductID = productId,
							});
							longProduct = database.Table<LongDistance> ().FirstOrDefault (x => x.ProductID == productId);
						}
						return longProduct.ID;
					case ProductType.Pinless:
					case ProductType.DomesticTopup:
					case ProductType.InternationalTopup:
						// A subtype row is created only once per product. Later updates leave
						// MinAmount, MaxAmount and the international flag as first stored. The
						// same holds for Toll rows.
						var reload = database.Table<Reloads> ().FirstOrDefault (x => x.ProductID == productId);
						if (reload == null) {
							database.Insert (new Reloads {
								ProductID = productId,
								MinAmount = serverProduct.MinAmount,
								MaxAmount = serverProduct.MaxAmount,
								IsPinless = productType == ProductType.Pinless,
								IsInternational = productType == ProductType.Pinless ? -1 : Convert.ToInt32 (!serverProduct.Country.ToUpper ().StartsWith ("UNITED STATES")),
							});
							reload = database.Table<Reloads> ().FirstOrDefault (x => x.ProductID == productId);
						}

						return reload.ID;
					default:
						// Other types get no subtype row. That also keeps them out of every query
						// that joins through Reloads, LongDistance or Toll.
						return -1;
				}
			}
		}

		public bool UpdateProducts (List<ProductResponse> products, ProductType productType)
		{
			try {
				int productId;
				// Each lookup and save takes the lock separately, so the whole update is not
				// atomic. Another thread can read a partly updated catalog.
				foreach (var product in products) {

					Product dbProduct = null;

					lock (dataLock) {
						dbProduct = database.Table<Product> ().Where (x => x.Code == product.Code).FirstOrDefault ();
					}

					if (dbProduct == null) {
						// Insert the carrier name and receive the carrier id
						var carrierId = InsertCarrier (product.CarrierName);
						// Insert the country name and return the country code
						var countryId = InsertCountry (product.Country, product.CountryCode);

						dbProduct = new Product {
							Name = product.Name,
							Code = product.Code,
							Fee = product.Fees,
							FeeType = product.FeeType,
							CountryId = countryId,
							CarrierId = carrierId,
							ImageDate = product.ImageDate,
							DenominationsList = string.Join ("|", product.Denominations),
							BarcodesList = string.Join ("|", product.BarCodes),
							AskPhoneNumber = product.AskPhoneNumber,
							Type = productType,
							ImagePath = Path.Combine (App.Initializer.ImageUpdates.ImagePath, product.Code + ".png"),
							Disclaimer = product.Disclaimer,
							CountryCode = product.CountryCode,
							DialCode = product.DialCode,
							ExtraDetails=product.ExtraDetails
						};
					} else {
						dbProduct.Name = product.Name;
						dbProduct.Fee = product.Fees;
						dbProduct.FeeType = product.FeeType;
						dbProduct.ImageDate = product.ImageDate;
						dbProduct.DenominationsList = string.Join ("|", product.Denominations);
						dbProduct.BarcodesList = string.Join ("|", product.BarCodes);
						dbProduct.AskPhoneNumber = product.AskPhoneNumber;
						dbProduct.Type = productType;
						dbProduct.Disclaimer = product.Disclaimer;
						dbProduct.CountryCode = product.CountryCode;
						dbProduct.DialCode = product.DialCode;
						dbProduct.ExtraDetails = product.ExtraDetails;
					}

					productId = SaveProduct (dbProduct);

					SaveProductType (product, productId, productType);
				}

				// Reached only if every product saved without throwing. Any earlier exception
				// leaves the products already saved in place and skips this delete.
				RemoveMissingProducts (products, productType);

				return true;
			} catch (Exception ex) {
				System.Console.WriteLine ("Exception during Product Update: " + ex.Message + ", " + ex.StackTrace);
				return false;
			}
		}

		public bool RemoveMissingProducts (List<ProductResponse> products, ProductType productType)
		{
			// Builds one "?" placeholder per product, so three products give "(?,?,?)" and the
			// codes bind in list order. An empty list gives "()", which SQLite accepts; "not in
			// ()" is then true for every row, so every product of this type is deleted.
			string productCodes = "(" + string.Join (",", products.Select (p => "?")) + ")";
			object[] codeArgs = products.Select (p => (object)p.Code).ToArray ();

			try {
				lock (dataLock) {
					switch (productType) {
						case ProductType.LongDistance:
							// Each type except SunPass is identified by its row in a subtype
							// table, not by Product.Type. Pinless rows have IsInternational = -1,
							// so the domestic and international deletes never touch them.
							database.Query<Product> (string.Format ("delete from Product where id in (select P.id from Product AS P inner join LongDistance AS L on L.ProductID = P.ID where P.Code not in {0})", productCodes), codeArgs);
							break;
						case ProductType.Pinless:
							database.Query<Product> (string.Format ("delete from Product where id in (select P.id from Product AS P inner join Reloads as R on R.ProductID = P.ID where R.IsPinless = 1 AND P.Code not in {0})", productCodes), codeArgs);
							break;
						case ProductType.DomesticTopup:
							database.Query<Product> (string.Format ("delete from Product where id in (select P.id from Product AS P inner join Reloads as R on R.ProductID = P.ID where R.IsInternational = 0 AND P.Code not in {0})", productCodes), codeArgs);
							break;
						case ProductType.InternationalTopup:
							database.Query<Product> (string.Format ("delete from Product where id in (select P.id from Product AS P inner join Reloads as R on R.ProductID = P.ID where R.IsInternational = 1 AND P.Code not in {0})", productCodes), codeArgs);
							break;
						case ProductType.SunPass:
							// SunPass is matched on Product.Type instead, so the type argument
							// must come first, ahead of the codes that fill the "not in" list.
							database.Query<Product> (string.Format ("delete from Product where Type = ? and Code not in {0}", productCodes), new object[] { ProductType.SunPass }.Concat (codeArgs).ToArray ());
							break;
					}

					// Runs for every type after the product delete and removes subtype rows whose
					// product is gone. Without it, orphaned rows would still count toward
					// IsTollsEnabled.
					database.Query<LongDistance> ("delete from LongDistance where ProductId not in (select id from Product)");
					database.Query<LongDistance> ("delete from Reloads where ProductId not in (select id from Product)");
					database.Query<LongDistance> ("delete from Toll where ProductId not in (select id from Product)");

					return true;
				}
			} catch (Exception ex) {
				Console.WriteLine ("Error removing products not assigned to profile. Error: {0}", ex.Message);
				return false;
			}
		}

		public IEnumerable<Product> GetAllProducts ()
		{
			lock (dataLock) {
				return database.Table<Product> ().OrderBy (x => x.Name);
			}
		}

		public bool UpdateSalesIndexes (List<SalesIndexResponse> salesIndex)
		{
			try {
				foreach (var index in salesIndex) {
					lock (dataLock) {
						// Product might not be in the database, but we want to store the index anyway, if we don't get it at the same time, it means the profile is different
						var product = database.Table<Product> ().FirstOrDefault (x => x.Code == index.ProductCode);
						if (product == null) {
							// An index whose product is not stored yet is saved with ProductId 0.
							product = new Product {
								ID = 0
							};
						}
						// Indexes are keyed by ProductCode and are never deleted here. A code
						// missing from a later list keeps its old index.
						var dbIndex = database.Table<SalesIndex> ().FirstOrDefault (x => x.ProductCode == index.ProductCode);

						if (dbIndex == null) {
							database.Insert (new SalesIndex {
								Index = index.Index,
								ProductCode = index.ProductCode,
								ProductName = index.ProductName,
								ProductId = product.ID
							});
						} else {
							dbIndex.Index = index.Index;
							dbIndex.ProductName = index.ProductName;
							dbIndex.ProductId = product.ID;
							database.Update (dbIndex);
						}
					}
				}
				return true;
			} catch (Exception ex) {
				Console.WriteLine ("Error updating sales indexes. Error: {0}", ex.Message);
				return false;
			}
		}

		public IEnumerable<SalesIndex> GetSalesIndexes ()
		{
			lock (dataLock) {
				// Highest Index comes first.
				return database.Table<SalesIndex> ().OrderByDescending (x => x.Index);
			}
		}

		/// <summary>
		/// Returns the product that is referenced in the index. This is a join operation that was slower then needed
		/// </summary>
		/// <returns>The sales index product.</returns>
		public List<Product> GetSalesIndexProduct ()
		{
			lock (dataLock) {
				// The codes are loaded into a list first, so the product query can filter on that
				// list.
				var productCodes = (from index in database.Table<SalesIndex> ().ToList () select index.ProductCode).ToList ();
				return (from product in database.Table<Product> () where productCodes.Contains (product.Code) select product).ToList ();
			}
		}

		/// <summary>
		/// Gets the reload products based on whether they are International or Domestic <see cref="ProductDestination"/>
		/// </summary>
		/// <returns>The reload products.</returns>
		/// <param name="destination">Destination.</param>
		public IEnumerable<Product> GetReloadProducts (ProductDestination destination)
		{
			lock (dataLock) {
				// The destination is cast to int to compare against IsInternational (0 or 1).
				// Pinless reloads are excluded.
				return database.Query<Product> ("select P.* from Product as P inner join Reloads as R on R.ProductId = P.ID where R.IsInternational == ? and R.IsPinless = 0", (int)destination);
			}
		}

		/// <summary>
		/// Gets the pinless products.
		/// </summary>
		/// <returns>The pinless products.</returns>
		public IEnumerable<Product> GetPinlessProducts ()
		{
			lock (dataLock) {
				return database.Query<Product> ("select P.* from Product as P inner join Reloads as R on R.ProductId = P.ID where R.IsPinless = 1");
			}
		}

		/// <summary>
		/// Gets the long distance products.
		/// </summary>
		/// <returns>The long distance products.</returns>
		public IEnumerable<Product> GetLongDistanceProducts ()
		{
			lock (dataLock) {
				return database.Query<Product> ("select P.* from Product as P inner join LongDistance as L on L.ProductId = P.ID");
			}
		}

		/// <summary>
		/// Gets the products by name.
		/// </summary>
		/// <returns>The products by name.</returns>
		/// <param name="productName">Product name.</param>
		public IEnumerable<Product> GetProductsByName (string productName)
		{
			lock (dataLock) {
				// A Contains filter becomes a LIKE match with wildcards on both sides, which
				// SQLite compares case-insensitively for ASCII. An empty term matches every
				// product.
				return database.Table<Product> ().Where (x => x.Name.Contains (productName)).OrderBy (y => y.Name);
			}
		}

		/// <summary>
		/// Gets the products with the given country code.
		/// </summary>
		/// <returns>The products in the country.</returns>
		/// <param name="countryCode">Country code.</param>
		public IEnumerable<Product> GetProductsInCountryCode (string countryCode)
		{
			lock (dataLock) {
				return database.Table<Product> ().Where (x => x.CountryCode == countryCode).OrderBy (y => y.Name);
			}
		}

		public IEnumerable<Country> GetCountriesByName (string countryName)
		{
			lock (dataLock) {
				return database.Table<Country> ().Where (x => x.Name.Contains (countryName)).OrderBy (y => y.Name);
			}
		}

		public IEnumerable<Country> GetCountriesInProducts ()
		{
			lock (dataLock) {
				// Countries are joined on country code and grouped by name, giving one row per
				// country that has at least one product.
				return database.Query<Country> ("select c.* from Country as c inner join product as p on p.countryCode = c.CountryCode group by c.name");
			}
		}

		public Reloads GetReloadProduct (Product product)
		{
			lock (dataLock) {
				return database.Table<Reloads> ().Where (x => x.ProductID == product.ID).FirstOrDefault ();
			}
		}

		public IList<SearchItem> GetSearchItems (SearchType itemType, string searchTerm)
		{
			switch (itemType) {
				case SearchType.Products:
					return GetProductsByName (searchTerm)
						.Select (x => new SearchItem { ImagePath = x.ImagePath, Item = x })
						.ToList ();
				case SearchType.Countries:
					return GetCountriesByName (searchTerm).Where (x => !string.IsNullOrEmpty (x.CountryCode))
						.Select (x => new SearchItem { ImagePath = string.Format ("/Resources/Flags/{0}.png", x.CountryCode.ToLower ()), Item = x })
						.ToList ();
				case SearchType.ProductsInCountry:
					return GetProductsInCountryCode (searchTerm)
						.Select (x => new SearchItem { ImagePath = x.ImagePath, Item = x })
						.ToList ();
				default:
					// Callers get null, not an empty list, for an unhandled search type.
					return null;
			}
		}

		/// <summary>
		/// Stores the the BPCategories object
		/// </summary>
		/// <param name="categories">Categories to store</param>
		public void SaveBPCategories (IEnumerable<BPCategories> categories)
		{
			lock (dataLock) {
				// Passing null clears all categories. A non-null list only adds or updates by
				// ShortName and never removes categories missing from it.
				if (categories == null) {
					database.DeleteAll<BPCategories> ();
					return;
				}

				foreach (var category in categories) {
					// get the id after any insertion
					var billerPaymentId = database.Table<BPCategories> ().FirstOrDefault (x => x.ShortName == category.ShortName)?.ID ?? 0;

					if (billerPaymentId != 0) {
						database.Update (category);
					} else {
						database.Insert (category);
					}
				}
			}
		}

		/// <summary>
		/// Stores the bill pay biller details
		/// </summary>
		/// <param name="billerDetails">Biller details.</param>
		public int SaveBPBillerDetails (BPBillerDetail billerDetails)
		{
			if (billerDetails == null) return 0;

			lock (dataLock) {
				// get the id after any insertion
				var billerDetailId = database.Table<BPBillerDetail> ().FirstOrDefault (x => x.ShortName.Equals (billerDetails.ShortName))?.ID ?? 0;

				if (billerDetailId != 0) {
					database.Update (billerDetails);
				} else {
					database.Insert (billerDetails);
				}

				return database.Table<BPBillerDetail> ().FirstOrDefault (x => x.ShortName.Equals (billerDetails.ShortName)).ID;
			}
		}

		/// <summary>
		/// Saves a payment option for the biller.
		/// </summary>
		/// <param name="paymentOption">Payment option.</param>
		public string SaveBPPaymentOption (BPBillerPaymentOption paymentOption)
		{
			if (paymentOption == null) return "";

			lock (dataLock) {
				// get the id after any insertion
				var billerPaymentId = database.Table<BPBillerPaymentOption> ().FirstOrDefault (x => x.ProductId == paymentOption.ProductId)?.ID ?? 0;

				if (billerPaymentId != 0) {
					database.Update (paymentOption);
				} else {
					database.Insert (paymentOption);
				}

				// ProductId is the key of a payment option. The mapping rows link to it through
				// PaymentProductId.
				return paymentOption.ProductId;
			}
		}

		/// <summary>
		/// Saves the bill payment mapping to a biller
		/// </summary>
		/// <param name="billerPayment">Biller payment.</param>
		public bool SaveBPBillerPayment (BPBillerPayment billerPayment)
		{
			if (billerPayment == null) return false;

			lock (dataLock) {
				// get the id after any insertion
				var billerPaymentId = database.Table<BPBillerPayment> ().FirstOrDefault (x => x.BillerId == billerPayment.BillerId && x.PaymentProductId == billerPayment.PaymentProductId)?.ID ?? 0;

				// A mapping is inserted only when its biller and option pair is not already
				// stored. Existing pairs are left as they are, and the method always returns true.
				if (billerPaymentId == 0) {
					database.Insert (billerPayment);
				}

				return true;
			}
		}

		/// <summary>
		/// Removes the bill payment biller list
		/// </summary>
		public void RemoveAllBillers ()
		{
			lock (dataLock) {
				database.DeleteAll<BPBillerDetail> ();
				// Stored payment options are kept; only the details and their mappings are
				// cleared.
				database.DeleteAll<BPBillerPayment> ();
			}
		}

		public async Task<bool> SaveBPBillersList (IEnumerable<BPBillerDetail> billerDetails)
		{
			try {
				if (billerDetails == null) {
					return false;
				}

				foreach (var billerDetail in billerDetails) {
					// Insert the biller detail
					var billerId = SaveBPBillerDetails (billerDetail);
					// insert the options and map them
					foreach (var paymentOption in billerDetail.PaymentOptions) {
						// Each option is saved on a pool thread, but each one is awaited before
						// the next starts, so the saves run one at a time in list order.
						await Task.Run (() => {
							SaveBPBillerPayment (new BPBillerPayment {
								BillerId = billerId,
								PaymentProductId = SaveBPPaymentOption (paymentOption)
							});
						});
					}

					database.Commit ();

					// Blocks the calling thread 20 ms per biller, so 500 billers add 10 seconds.
					System.Threading.Thread.Sleep (20);
				}
			} catch (Exception) {
				return false;
			}

			return true;
		}

		public bool IsBillPaymentEnabled ()
		{
			lock (dataLock) {
				// Bill pay counts as enabled as soon as one category is stored.
				return database.Table<BPCategories> ().FirstOrDefault () != null;
			}
		}

		public IEnumerable<BPCategories> GetBPCategories ()
		{
			lock (dataLock) {
				return database.Table<BPCategories> ();
			}
		}

		public IEnumerable<BPBillerDetail> GetBillersForCategory (string category)
		{
			lock (dataLock) {
				// An empty category returns every biller.
				if (category == "") return database.Table<BPBillerDetail> ();

				return database.Table<BPBillerDetail> ().Where (x => x.CategoryId == category);
			}
		}

		public IEnumerable<BPBillerPaymentOption> GetPaymentOptionsForBiller (int billerId)
		{
			lock (dataLock) {
				// Options come back cheapest FeeAmount first.
				return database.Query<BPBillerPaymentOption> ("select * from BPBillerPaymentOption as PO inner join BPBillerPayment as BP on BP.PaymentProductId = PO.ProductId where BillerId = ? order by FeeAmount", billerId);
			}
		}

		/// <summary>
		/// Returns if tolls are enabled.
		/// </summary>
		/// <returns><c>true</c>, if tolls is enabled, <c>false</c> otherwise.</returns>
		public bool IsTollsEnabled ()
		{
			lock (dataLock) {
				// Tolls count as enabled once any Toll row exists, whatever its product.
				return database.Table<Toll> ().FirstOrDefault () != null;
			}
		}

		/// <summary>
		/// Fetches the SunPass product from the database
		/// </summary>
		/// <returns>The sun pass product.</returns>
		/// <param name="productCode">Product code.</param>
		public TollProduct GetSunPassProduct (int productCode)
		{
			lock (dataLock) {
				return database.Query<TollProduct> ("select Code, Fee, FeeType, MinAmount, MaxAmount " +
				"from Product as P " +
				"inner join Toll as T on T.ProductID = P.ID " +
				"inner join Carrier as C on P.CarrierId = C.ID " +
				"where C.Name = 'SUNPASS' and Code = ? ", productCode).FirstOrDefault ();
			}
		}

		/// <summary>
		/// Returns whether cashiers are available in the database
		/// </summary>
		/// <returns><c>true</c>, if cashier is available, <c>false</c> otherwise.</returns>
		public bool CashiersAvailable ()
		{
			return GetAllCashiers ().Any ();
		}

		/// <summary>
		/// Returns all cashiers
		/// </summary>
		/// <returns>The all cahiers.</returns>
		public IEnumerable<Cashier> GetAllCashiers ()
		{
			lock (dataLock) {
				return database.Table<Cashier> ().OrderBy (x => x.Name);
			}
		}

		/// <summary>
		/// Returns the cashier with number
		/// </summary>
		/// <returns>The cashier.</returns>
		/// <param name="cashierNumber">Cashier number.</param>
		public Cashier GetCashier (string cashierNumber)
		{
			lock (dataLock) {
				return database.Table<Cashier> ().Where (x => x.Number == cashierNumber).FirstOrDefault ();
			}
		}

		/// <summary>
		/// Deletes the specified cashier number.
		/// </summary>
		/// <param name="cashierNumber">Cashier number.</param>
		public void DeleteCashier (string cashierNumber)
		{
			lock (dataLock) {
				// GetCashier takes the same lock again. Monitor locks are re-entrant on one
				// thread, so this nested call does not block.
				var cashier = GetCashier (cashierNumber);

				if (cashier != null) {
					database.Delete (cashier);
				}
			}
		}

		/// <summary>
		/// Saves the specified cashier.
		/// </summary>
		/// <param name="cashier">Cashier.</param>
		public string SaveCashier (Cashier cashier)
		{
			if (cashier == null) return "";

			lock (dataLock) {
				if (cashier.ID != 0) {
					database.Update (cashier);
				} else {
					database.Insert (cashier);
				}

				// Returns the cashier's Number, not its ID. A null cashier gives "".
				return cashier.Number;
			}
		}
	}
}
