/*
 * Builds and holds the application-wide state: it opens the local database under the user's
 * application-data folder, derives a device identifier from a network adapter's physical address,
 * loads the merchant and creates the updaters that share that database and merchant id.
 * RunUpdaters drives the refresh in a fixed order, merchant first, because a changed merchant id
 * must reach the product and biller updaters before they download. Key-up events from every window
 * become strings raised through KeyboardHook, and DisableTimeoutTimer pauses the idle timer while
 * updates run.
 */
using PrepaidMini.Database;
using PrepaidMini.Extensions;
using PrepaidMini.Interfaces;
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Demo;
using PrepaidMini.ModelServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PrepaidMini
{
    public class Initializer
    {
        public delegate void KeyboardInput(object sender, string key);
        public event KeyboardInput KeyboardHook;

        BillerUpdates billerUpdates;
        readonly ProductUpdates productUpdates;
        readonly MerchantUpdates merchantUpdates;
        readonly PrepaidDatabase database;
        readonly ImageUpdates imageUpdates;
        Merchant merchant;
        string deviceIdentifier;

        /// <summary>
        /// Holds the last-activity time that the idle timer subtracts from the current time; it
        /// starts at construction time.
        /// </summary>
        public ITimer TimeoutTimer { get; } = new TimerTimeout(DateTime.Now);

        public bool ForceUpdate { get; set; }
        public PrepaidDatabase Database => database;
        public ImageUpdates ImageUpdates => imageUpdates;
        public Merchant Merchant { get => merchant; set => merchant = value; }
        public bool ApplicationInitialized { get; set; }
        public bool DisableTimeoutTimer { get; set; }
        public List<decimal> CommonDenominations { get; set; }
        public Product CurrentProduct { get; set; }
        public string LastEmailEntered { get; set; } = "";

        /// <summary>
        /// Reading normalizes the stored value in place: dashes and colons are removed, letters
        /// upper-cased and the result cut to 16 characters, so "ab-cd:ef" reads as "ABCDEF". Null
        /// or empty values are returned unchanged.
        /// </summary>
        public string DeviceIdentifier
        {
            get
            {
                if (string.IsNullOrEmpty(deviceIdentifier))
                    return deviceIdentifier;

                deviceIdentifier = deviceIdentifier.Replace("-", "")
                                    .Replace(":", "").ToUpper();

                deviceIdentifier = deviceIdentifier.Substring(0,
                            Math.Min(deviceIdentifier.Length, 16));
                return deviceIdentifier;
            }
            set
            {
                deviceIdentifier = value;
            }
        }

        public bool BillPaymentEnabled { get; set; }
        public bool TollsEnabled { get; set; }
        public bool IsInDemoMode { get; set; }
        public DemoReport DemoModeReport { get; set; }
        /// <summary>
        /// MaxValue means no update is pending; order responses set a server-given date here and a
        /// full refresh resets it.
        /// </summary>
        public DateTime UpdateDateTime { get; set; } = DateTime.MaxValue;

        public Initializer()
        {
            // Registered for every Window with handledEventsToo set, so KeyboardHook fires even
            // for keys a control has already handled.
            EventManager.RegisterClassHandler(typeof(Window), Keyboard.KeyUpEvent,
                new KeyEventHandler(KeyboardKeyUpEvent), true);

            string databaseDirectory = Path.Combine(Environment.GetFolderPath(
                                       Environment.SpecialFolder.ApplicationData),
                                       App.Name);
            if (!Directory.Exists(databaseDirectory))
            {
                Directory.CreateDirectory(databaseDirectory);
            }

            database = new PrepaidDatabase(databaseDirectory);
            // Takes the physical address of the first wired or wireless adapter after ordering by
            // the adapter type's enum value; with no such adapter the identifier is null.
            DeviceIdentifier = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                              nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                              nic.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet ||
                              nic.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT)
                .OrderBy(nic => nic.NetworkInterfaceType)
                .Select(nic => nic.GetPhysicalAddress().ToString()).FirstOrDefault();

            merchant = database.GetMerchantDetails();
            
            merchantUpdates = new MerchantUpdates(database);
            // The product and biller updaters take the merchant id as it is now; RunUpdaters
            // pushes a new id to them if it changes.
            productUpdates = new ProductUpdates(database, merchant.MerchantId);
            imageUpdates = new ImageUpdates(database, databaseDirectory);
            billerUpdates = new BillerUpdates(database, merchant.MerchantId);

            CommonDenominations = new List<decimal>
            {
                2m, 5m, 7m, 10m, 15m, 20m, 25m, 30m, 35m, 40m, 45m, 50m, 55m, 60m, 70m, 80m, 100m
            };

            CurrentProduct = null;

            BillPaymentEnabled = database.IsBillPaymentEnabled();
            TollsEnabled = database.IsTollsEnabled();
        }

        private void KeyboardKeyUpEvent(object sender, KeyEventArgs e)
        {
            string key;
            // Keys the ToChar extension cannot map are dropped here, so Back and Delete become
            // "DEL" only if that conversion gives them a value.
            if ((key = e.Key.ToChar()?.ToString()) == null)
                return;

            if (e.Key == Key.Back || e.Key == Key.Delete)
                key = "DEL";

            KeyboardHook?.Invoke(sender, key);
        }

        public async Task RunUpdaters(bool forceUpdate, Action<string> updateStatus)
        {
            try
            {
                // Pauses the idle timer so it cannot navigate away mid-update; the finally block
                // turns it back on even if a step throws.
                DisableTimeoutTimer = true;

                updateStatus.Invoke("Updating Merchant...");

                // The merchant is refreshed when a device identifier exists or the caller forces
                // it; a different merchant id afterwards forces the full refresh below.
                if (!string.IsNullOrEmpty(DeviceIdentifier) || forceUpdate)
                {
                    var oldMerchantId = merchant.MerchantId;
                    await merchantUpdates.UpdateMerchantDetails(DeviceIdentifier);

                    if (oldMerchantId != merchant.MerchantId)
                    {
                        forceUpdate = true;
                        productUpdates.UpdateMerchantId(merchant.MerchantId);
                        billerUpdates.UpdateMerchantId(merchant.MerchantId);
                    }
                }

                // A LastUpdate of MinValue marks a merchant never fully updated, which triggers
                // the same full refresh as forcing.
                if (forceUpdate || merchant.LastUpdate == DateTime.MinValue)
                {
                    updateStatus.Invoke("Updating Billers...");

                    var categories = await billerUpdates.UpdateCategories();
                    // Null categories leave stored billers untouched; otherwise every biller is
                    // removed before each category is downloaded again.
                    if (categories != null)
                    {
                        database.RemoveAllBillers();
                        await categories.ForEachAsync(
                            s => billerUpdates.DownloadBillerAsync(s, Time.DownloadTimeout));
                    }
                    // A null count compares as false, so bill payment is disabled both for null
                    // and for an empty list.
                    BillPaymentEnabled = categories?.Count() > 0;
                    if (!BillPaymentEnabled)
                    {
                        database.SaveBPCategories(null);
                    }

                    updateStatus.Invoke("Updating Products...");

                    // A failed product type only shows a message inside ProductUpdates, so the
                    // remaining types still run.
                    await productUpdates.UpdateProductType(ProductType.LongDistance);
                    await productUpdates.UpdateProductType(ProductType.DomesticTopup);
                    await productUpdates.UpdateProductType(ProductType.InternationalTopup);
                    await productUpdates.UpdateProductType(ProductType.Pinless);
                    await productUpdates.UpdateProductType(ProductType.SunPass);

                    updateStatus.Invoke("Downloading Images...");

                    await imageUpdates.DownloadImages();

                    updateStatus.Invoke("Updating Terminal...");

                    await productUpdates.UpdateSalesIndexes();

                    updateStatus.Invoke("Saving Details...");

                    await Task.Run(() =>
                    {
                        merchant.LastUpdate = DateTime.Now;
                        database.SaveMerchantDetails(merchant);
                    });

                    await Task.Run(() =>
                    {
                        // Re-reads both flags from the database, replacing the category-based
                        // value set above.
                        BillPaymentEnabled = database.IsBillPaymentEnabled();
                        TollsEnabled = database.IsTollsEnabled();
                    });

                    App.Initializer.UpdateDateTime = DateTime.MaxValue;
                }
            }
            finally
            {
                DisableTimeoutTimer = false;
            }
        }
    }
}
