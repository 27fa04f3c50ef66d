/*
 * Lets the user enter the account to reload (a phone number or, for Nauta products, an email) and
 * pick an amount. The on-screen keypad and the app-wide KeyboardHook share commands that edit
 * Product.PhoneNumber and SelectedAmount directly, then re-announce Product so bindings refresh.
 * Denominations come from the product's own list, widened by the app's common amounts for
 * open-amount products. Continue checks the account, then the amount, then the Nauta address,
 * builds an AddOrderRequest and navigates on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;

namespace PrepaidMini.Pages.Prepaid
{
    public partial class PurchaseDetailsPage : Page, INotifyPropertyChanged
    {
        private Model.Database.Product product;

        public PurchaseDetailsPage(Model.Database.Product product)
        {
            this.product = product;

            InitializeComponent();
            // Commands and Denominations are plain properties, so they are filled before
            // DataContext is set for bindings to see them.
            InitializeKeyboard();

            AdjustDenominations();

            DataContext = this;
            // Publishes the product as the app-wide current product; Continue sets it again.
            App.Initializer.CurrentProduct = product;
            App.Initializer.TimeoutTimer.Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand AddCharCommand { get; protected set; }

        public ICommand DeleteCharCommand { get; protected set; }

        public ICommand SelectDenominationCommand { get; protected set; }

        public ICommand AddEmailAddressCommand { get; protected set; }

        public List<decimal> Denominations { get; set; }

        public Model.Database.Product Product
        {
            get => product;

            set
            {
                product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        private void InitializeKeyboard()
        {
            AddCharCommand = new Command<string>(value =>
            {
                if (value != "@")
                {
                    // '@' is skipped because domains are added by AddEmailAddressCommand, which
                    // keeps at most one.
                    Product.PhoneNumber += value.ToLower();
                }

                // Product is re-announced on the page so bindings through it re-read the edited
                // number.
                OnPropertyChanged(nameof(Product));
                App.Initializer.TimeoutTimer.Reset();
            });

            DeleteCharCommand = new Command<string>(value =>
            {
                if (value == "CLR")
                {
                    Product.PhoneNumber = "";
                }
                else if (Product.PhoneNumber.Length > 0)
                {
                    Product.PhoneNumber = Product.PhoneNumber.Substring(0, Product.PhoneNumber.Length - 1);
                }

                OnPropertyChanged(nameof(Product));
                App.Initializer.TimeoutTimer.Reset();
            });

            SelectDenominationCommand = new Command<decimal>(value =>
            {
                Product.SelectedAmount = value;

                // Both bound paths are re-announced after SelectedAmount changes, so anything
                // depending on either refreshes.
                OnPropertyChanged(nameof(Denominations));
                OnPropertyChanged(nameof(Product));
                App.Initializer.TimeoutTimer.Reset();
            });

            AddEmailAddressCommand = new Command<string>(value =>
            {
                // Cuts the text at the first '@' before appending. For example, 'abc@x' plus '@Y'
                // gives 'abc@Y', so only one domain is kept.
                int domainIndex = Product.PhoneNumber.IndexOf("@", System.StringComparison.Ordinal);
                if (domainIndex >= 0)
                {
                    Product.PhoneNumber = Product.PhoneNumber.Remove(domainIndex);
                }

                Product.PhoneNumber += value;

                OnPropertyChanged(nameof(Product));
                App.Initializer.TimeoutTimer.Reset();
            });
        }

        private void AdjustDenominations()
        {
            var reloadDetails = App.Initializer.Database.GetReloadProduct(product);
            // The list is '|'-separated, so '20|5|10' becomes 5, 10, 20 after the sort. An entry
            // decimal.Parse cannot read throws here. A null list leaves Denominations null, and
            // the later steps are skipped.
            Denominations = product.DenominationsList?.Split('|').Select(decimal.Parse).ToList();

            Denominations?.Sort();

            // A lone 0 marks an open-amount product. The common amounts are appended unsorted, and
            // anything outside MinAmount..MaxAmount is removed. For example, 0 plus 5, 10, 50 with
            // range 10..40 leaves 10; the 0 is removed too when MinAmount is above 0.
            if (Denominations != null && Denominations.Count == 1 && Denominations[0] == 0m && reloadDetails != null)
            {
                Denominations.AddRange(App.Initializer.CommonDenominations);

                Denominations.RemoveAll(x => x < reloadDetails.MinAmount || x > reloadDetails.MaxAmount);
            }

            // Complete grid padding
            Denominations?.AddRange(new decimal[20]);
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            App.Initializer.CurrentProduct = product;

            // For products that take an account, fewer than 8 characters is rejected.
            if (product.AskPhoneNumber && product.PhoneNumber.Length < 8)
            {
                MessageBox.Show("You need to enter a valid account to reload.\n\nUse the keypad on your screen to type the account you would like to reload.",
                    "Invalid Account Number", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // 0 means no amount was chosen. Picking one of the zero padding cells also leaves it
            // at 0.
            if (product.SelectedAmount == 0.00M)
            {
                MessageBox.Show("Select one of the available amounts to purchase.", "Invalid Amount",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            if (!IsValidNautaAddress())
            {
                MessageBox.Show("This product needs a valid NAUTA email address.", "Invalid Email",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            App.Initializer.CurrentProduct = product;

            var orderRequest = new AddOrderRequest
            {
                Amount = product.SelectedAmount,
                ProductMainCode = product.Code,
                PhoneNumber = product.PhoneNumber
            };

            if (product.ExtraDetails == ExtraDetail.Nauta || product.ExtraDetails == ExtraDetail.CuballamaNauta)
            {
                // Nauta orders also carry the address upper-cased as AccountEmail; PhoneNumber
                // keeps the typed case.
                orderRequest.AccountEmail = orderRequest.PhoneNumber.ToUpper();
            }

            // International top-ups get the dial code prefixed unless already present. For
            // example, dial code '53' and '5551234' become '535551234'.
            if (product.Type == ProductType.InternationalTopup && !orderRequest.PhoneNumber.StartsWith(product.DialCode))
            {
                orderRequest.PhoneNumber = $"{product.DialCode}{product.PhoneNumber}";
            }

            // Cuballama needs a sender number, collected on ProductExtraDetailsPage before the
            // order goes to PlaceOrderPage.
            if (product.ExtraDetails == ExtraDetail.Cuballama)
            {
                NavigationService.Navigate(new ProductExtraDetailsPage(product, orderRequest));
            }
            else
            {
                NavigationService.Navigate(new PlaceOrderPage(null, orderRequest));
            }
        }

        private bool IsValidNautaAddress()
        {
            if (product.ExtraDetails != ExtraDetail.Nauta && product.ExtraDetails != ExtraDetail.CuballamaNauta)
            {
                return true;
            }

            string emailAddress = product.PhoneNumber.ToUpper();

            if (emailAddress.StartsWith("@"))
            {
                return false;
            }

            return (emailAddress.EndsWith("@NAUTA.COM.CU") || emailAddress.EndsWith("@NAUTA.CO.CU"));
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Attached on load and detached on the first navigation away, so the global key hook
            // only drives the page while it is shown.
            NavigationService.Navigating += NavigationService_Navigating;
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            NavigationService.Navigating -= NavigationService_Navigating;
        }

        private void Initializer_KeyboardHook(object sender, string key)
        {
            if (!string.IsNullOrEmpty(key) && char.IsControl(key[0]) && key != "DEL")
            {
                return;
            }

            // Outside Nauta products only digits and DEL are accepted; Nauta addresses also take
            // letters.
            if (!(product.ExtraDetails == ExtraDetail.Nauta || product.ExtraDetails == ExtraDetail.CuballamaNauta) && !"1234567890".Contains(key) && key != "DEL")
            {
                return;
            }

            ICommand command = key == "DEL" ? DeleteCharCommand : AddCharCommand;
            command.Execute(key.ToUpper());
        }
    }
}
