/*
 * Holds the state shared across the app and refreshes its data. The constructor creates the
 * per-user data folder and database. It derives a device identifier from a network adapter's MAC
 * address and loads the merchant. It then builds the merchant, product, image and biller updaters
 * and hooks key-up on every window. RunUpdaters later pulls fresh merchant, biller, product and
 * image data into the database in a fixed order. While it runs, the App inactivity timer is held
 * off through DisableTimeoutTimer.
 */
using Microsoft.HockeyApp;
using PrepaidMini.Database;
using PrepaidMini.Extensions;
using PrepaidMini.Interfaces;
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Demo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PrepaidMini.Pages.Settings;

namespace PrepaidMini
{
    public class Initializer
    {
        private BillerUpdates billerUpdates;
        private readonly ProductUpdates productUpdates;
        private readonly MerchantUpdates merchantUpdates;
        private readonly PrepaidDatabase database;
        private readonly ImageUpdates imageUpdates;
        private Merchant merchant;
        private string deviceIdentifier;
        public bool ForceUpdate { get; set;} = false;
        public bool ApplicationInitialized { get; set; } = false;
        public bool DisableTimeoutTimer { get; set; } = false;
        /// <summary>
        /// Created with the construction time as its start; App's tick measures inactivity against
        /// Current().
        /// </summary>
        public ITimer TimeoutTimer { get; } = new TimerTimeout(DateTime.Now);

        public PrepaidDatabase Database
        {
            get { return database; }
        }

        public ImageUpdates ImageUpdates
        {
            get { return imageUpdates; }
        }

        public Merchant Merchant
        {
            get { return merchant; }
            set { merchant = value; }
        }
        public List<decimal> CommonDenominations { get; set; }
        public Product CurrentProduct { get; set; }

        /// <summary>
        /// Normalises lazily and stores the result back. For example, "00-1A-2B-3C-4D-5E" becomes
        /// "001A2B3C4D5E", which is under 16 characters and so is not cut.
        /// </summary>
        public string DeviceIdentifier
        {
            set
            {
                deviceIdentifier = value;
            }
            get
            {
                // Null when no matching network adapter was found, so the merchant lookup in
                // RunUpdaters is skipped unless forced.
                if (deviceIdentifier == null)
                {
                    return null;
                }
                deviceIdentifier = deviceIdentifier.Replace("-", "").Replace(":", "").ToUpper();
                deviceIdentifier = deviceIdentifier.Substring(0, Math.Min(deviceIdentifier.Length, 16));
                return deviceIdentifier;
            }
        }
        public string LastEmailEntered { get; set; } = "";
        public bool BillPaymentEnabled { get; set; } = false;
        public bool TollsEnabled { get; set; } = false;
        public DateTime UpdateDateTime { get; set; } = DateTime.MaxValue;
        public bool IsInDemoMode { get; set; } = false;
        public DemoReport DemoModeReport { get; set; } = null;

        public Initializer()
        {
            // The final true makes the handler fire even for key-ups that a control already marked
            // handled.
            EventManager.RegisterClassHandler(typeof(Window), Keyboard.KeyUpEvent, new KeyEventHandler(KeyboardKeyUpEvent), true);

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), App.Name);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            database = new PrepaidDatabase(path);

            // Keeps wired and Wi-Fi adapter types, orders them by enum value and takes the first
            // MAC address, or null if there is none.
            DeviceIdentifier = NetworkInterface
                        .GetAllNetworkInterfaces()
                        .Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                      nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                                      nic.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet ||
                                      nic.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT)
                        .OrderBy(nic => nic.NetworkInterfaceType)
                        .Select(nic => nic.GetPhysicalAddress().ToString())
                        .FirstOrDefault();

            // Must come before the product and biller updaters, which are built with this
            // merchant's id.
            merchant = database.GetMerchantDetails();
            merchantUpdates = new MerchantUpdates(database);
            productUpdates = new ProductUpdates(database, merchant.MerchantId);
            imageUpdates = new ImageUpdates(database, path);
            billerUpdates = new BillerUpdates(database, merchant.MerchantId);

            CommonDenominations = new List<decimal> { 2, 5, 7, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 70, 80, 100 };

            CurrentProduct = null;
            BillPaymentEnabled = database.IsBillPaymentEnabled();
            TollsEnabled = database.IsTollsEnabled();
        }

        public delegate void KeyboardInput(object sender, string key);
        public event KeyboardInput KeyboardHook = null;

        void KeyboardKeyUpEvent(object sender, KeyEventArgs e)
        {
            // Keys for which ToChar yields null are dropped. Back and Delete are then reported to
            // subscribers as "DEL".
            string key = e.Key.ToChar()?.ToString();
            if (key == null)
            {
                return;
            }

            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                key = "DEL";
            }

            KeyboardHook?.Invoke(sender, key);
        }

        public async Task RunUpdaters(bool forceUpdate, Action<string> updateStatus)
        {
            try
            {
                DisableTimeoutTimer = true;

                updateStatus("Updating Merchant...");
                // The merchant is refreshed when an identifier exists or an update is forced.
                if (!String.IsNullOrEmpty(DeviceIdentifier) || forceUpdate)
                {
                    int oldMerchantId = merchant.MerchantId;
                    await merchantUpdates.UpdateMerchantDetails(DeviceIdentifier);

                    // A different merchant id after the refresh forces a full download and
                    // repoints the product and biller updaters to the new id.
                    if (oldMerchantId != merchant.MerchantId)
                    {
                        forceUpdate = true;
                        productUpdates.UpdateMerchantId(merchant.MerchantId);
                        billerUpdates.UpdateMerchantId(merchant.MerchantId);
                    }
                }

                // The full refresh runs when forced or when the merchant has never been updated
                // (LastUpdate is MinValue).
                if (forceUpdate || merchant.LastUpdate == DateTime.MinValue)
                {
                    updateStatus("Updating Billers...");
                    var categories = await billerUpdates.UpdateCategories();
                    // A null result leaves the stored billers in place. Otherwise all billers are
                    // removed and each category is downloaded again with Time.DownloadTimeout.
                    if (categories != null)
                    {
                        database.RemoveAllBillers();
                        await categories.ForEachAsync(
                            s => billerUpdates.DownloadBillerAsync(s, Time.DownloadTimeout));
                    }
                    // Provisional value: it is true only for a non-null, non-empty category list,
                    // and it is re-read from the database at the end.
                    BillPaymentEnabled = (categories?.Count() ?? 0) > 0;
                    if (!BillPaymentEnabled)
                    {
                        database.SaveBPCategories(null);
                    }

                    updateStatus("Updating Products...");
                    await productUpdates.UpdateProductType(ProductType.LongDistance);
                    await productUpdates.UpdateProductType(ProductType.DomesticTopup);
                    await productUpdates.UpdateProductType(ProductType.InternationalTopup);
                    await productUpdates.UpdateProductType(ProductType.Pinless);
                    await productUpdates.UpdateProductType(ProductType.SunPass);

                    updateStatus("Downloading Images...");
                    await imageUpdates.DownloadImages();

                    updateStatus("Updating Terminal...");
                    await productUpdates.UpdateSalesIndexes();

                    updateStatus("Saving Details...");
                    // LastUpdate is saved only after every download succeeds. An exception before
                    // this point leaves it unchanged, so a never-updated merchant retries on the
                    // next run.
                    await Task.Run(() =>
                    {
                        merchant.LastUpdate = DateTime.Now;
                        database.SaveMerchantDetails(merchant);
                    });

                    await Task.Run(() =>
                    {
                        BillPaymentEnabled = database.IsBillPaymentEnabled();
                        TollsEnabled = database.IsTollsEnabled();
                    });
                    App.Initializer.UpdateDateTime = DateTime.MaxValue;
                }
            }
            finally
            {
                // Runs even when an updater throws, so the inactivity timer always resumes.
                DisableTimeoutTimer = false;
            }
        }
    }
}
