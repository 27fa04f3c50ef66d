/*
 * Shows the start screen. On load it runs the updaters once per application run, except in demo
 * mode, and then loads the top-selling products. It switches each feature column between a single
 * and a double layout depending on whether tolls and bill payment are enabled. The page is its own
 * DataContext, so bindings read the Visibility and list properties and refresh through
 * PropertyChanged. Each button handler opens the page for its product family, and a top-seller
 * button goes straight to purchase details for the Product stored in its Tag.
 */
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.Pages.BillPayment;
using PrepaidMini.Pages.Prepaid;
using PrepaidMini.Pages.Sunpass;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace PrepaidMini.Pages
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : Page, INotifyPropertyChanged
    {
        private List<Product> topProducts;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These three are plain auto-properties that raise no notification, so UpdateFeatures
        /// raises PropertyChanged for them by hand. ColumnOneSingle is never set here, so it stays
        /// Hidden and ColumnOneDouble stays Visible.
        /// </summary>
        public Visibility ColumnOneSingle { get; set; } = Visibility.Hidden;
        public Visibility ColumnTwoSingle { get; set; } = Visibility.Hidden;
        public Visibility ColumnThreeSingle { get; set; } = Visibility.Hidden;

        /// <summary>
        /// Each Double value is the inverse of its Single value and is Visible whenever Single is
        /// anything but Visible. Example: with TollsEnabled true, ColumnTwoSingle becomes Hidden,
        /// so ColumnTwoDouble is Visible.
        /// </summary>
        public Visibility ColumnOneDouble => ColumnOneSingle != Visibility.Visible ? Visibility.Visible : Visibility.Hidden;
        public Visibility ColumnTwoDouble => ColumnTwoSingle != Visibility.Visible ? Visibility.Visible : Visibility.Hidden;
        public Visibility ColumnThreeDouble => ColumnThreeSingle != Visibility.Visible ? Visibility.Visible : Visibility.Hidden;

        public List<Product> TopProducts
        {
            get { return topProducts; }
            set
            {
                topProducts = value;
                OnPropertyChanged(nameof(TopProducts));
            }
        }

        private string busyMessage;
        public string BusyMessage
        {
            get { return busyMessage; }
            set
            {
                busyMessage = value;
                OnPropertyChanged(nameof(BusyMessage));
            }
        }

        public HomePage()
        {
            InitializeComponent();

            // Runs before DataContext is set, so the column values are already in place when the
            // bindings first read them.
            UpdateFeatures();

            DataContext = this;
        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            BusyIndicator.IsBusy = true;

            // Updaters run only on a first load outside demo mode. ApplicationInitialized is set
            // afterwards, so later visits to this page skip them. The progress callback shows each
            // message and re-applies the feature columns while the update runs.
            if (!App.Initializer.ApplicationInitialized && !App.Initializer.IsInDemoMode)
            {
                await App.Initializer.RunUpdaters(App.Initializer.ForceUpdate, x => { BusyMessage = x; UpdateFeatures(); });
                App.Initializer.ApplicationInitialized = true;
            }

            // Queried on every load, not only the first one, and the columns are refreshed again
            // once the updaters have finished.
            TopProducts = App.Initializer.Database.GetSalesIndexProduct();
            UpdateFeatures();

            BusyIndicator.IsBusy = false;
        }

        private void UpdateFeatures()
        {
            // An enabled feature hides its Single layout and shows its Double layout.
            ColumnTwoSingle = App.Initializer.TollsEnabled ? Visibility.Hidden : Visibility.Visible;
            ColumnThreeSingle = App.Initializer.BillPaymentEnabled ? Visibility.Hidden : Visibility.Visible;
            // All four names are raised because the Double getters depend on the Single values and
            // have no notification of their own.
            OnPropertyChanged(nameof(ColumnTwoSingle));
            OnPropertyChanged(nameof(ColumnThreeSingle));
            OnPropertyChanged(nameof(ColumnTwoDouble));
            OnPropertyChanged(nameof(ColumnThreeDouble));
        }

        private void TopUpClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectProductPage(new DomesticTopUp(App.Initializer.Database)));
        }

        private void TopUpCountryClick(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectCountryPage());
        }

        private void InternationalTopUp_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectProductPage(new InternationalTopUp(App.Initializer.Database, null)));
        }

        private void Tolls_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new SelectSunpassPage());
        }

        private void LongDistance_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CardTypeSelectPage());
        }

        private void BillPayment_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new CategoriesPage());
        }

        private void TopSellerButton_Click(object sender, RoutedEventArgs e)
        {
            // If the button's Tag does not hold a Product, the click does nothing.
            if ((sender as Button).Tag is Product product)
            {
                NavigationService.Navigate(new PurchaseDetailsPage(product));
            }
        }
    }
}
