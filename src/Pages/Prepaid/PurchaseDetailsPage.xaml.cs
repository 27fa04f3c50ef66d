/*
 * Code-behind for the page where the customer types an account number or email address and picks
 * an amount for one product. The page is its own binding context, and its commands are fed both by
 * on-screen buttons and by the global keyboard hook while the page is shown. Each input edits
 * Product.PhoneNumber or SelectedAmount, raises change notifications and resets the timeout timer.
 * Continue_Click checks the input, builds an AddOrderRequest and navigates to the next page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using PrepaidMini.Model.Database;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;

namespace PrepaidMini.Pages.Prepaid
{
    /// <summary>
    /// Interaction logic for PurchaseDetailsPage.xaml
    /// </summary>
    public partial class PurchaseDetailsPage : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(
                this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand AddCharCommand { get; protected set; }

        public ICommand DeleteCharCommand { get; protected set; }

        public ICommand SelectDenominationCommand { get; protected set; }

        public ICommand AddEmailAddressCommand { get; protected set; }

        public List<decimal> Denominations { get; set; }

        private Product product;
        /// <summary>
        /// Only this setter notifies; the commands below change the product's members directly and
        /// then raise "Product" themselves.
        /// </summary>
        public Product Product { get { return this.product; } set { this.product = value; this.OnPropertyChanged("Product"); } }

        /// <summary>
        /// Denominations is filled before DataContext is assigned because it raises no change
        /// notification, so bindings must see the list when they first read it.
        /// </summary>
        public PurchaseDetailsPage(Product product)
        {
            this.product = product;
            InitializeComponent();
            InitializeKeyboard();
            this.AdjustDenominations();
            this.DataContext = this;
            App.Initializer.CurrentProduct = product;

            App.Initializer.TimeoutTimer.Reset();
        }

        private void InitializeKeyboard()
        {
            // "@" is never typed directly: the domain part can only be added through
            // AddEmailAddressCommand. Other text is stored in lower case even though the keyboard
            // hook sends upper case.
            this.AddCharCommand = new Command<string>(value =>
            {
                if (value != "@")
                    this.Product.PhoneNumber += value.ToLower();
                this.OnPropertyChanged("Product");
                App.Initializer.TimeoutTimer.Reset();
            });
            // "CLR" clears the whole entry; any other value removes one trailing character and
            // does nothing if the entry is already empty.
            this.DeleteCharCommand = new Command<string>(value =>
            {
                if (value == "CLR")
                    this.Product.PhoneNumber = "";
                else
                    if (this.Product.PhoneNumber.Length > 0)
                    this.Product.PhoneNumber = this.Product.PhoneNumber.Substring(0,
                        this.Product.PhoneNumber.Length - 1);
                this.OnPropertyChanged("Product");
                App.Initializer.TimeoutTimer.Reset();
            });


            // Raises a change for both Denominations and Product so bindings that depend on the
            // selected amount read it again.
            this.SelectDenominationCommand = new Command<decimal>(value =>
            {
                this.Product.SelectedAmount = value;
                this.OnPropertyChanged("Denominations");
                this.OnPropertyChanged("Product");
                App.Initializer.TimeoutTimer.Reset();
            });


            // Anything from an existing '@' onward is cut off before the new value is appended, so
            // the entry keeps at most one domain part. For example, "abc@x" with "@y" gives
            // "abc@y".
            this.AddEmailAddressCommand = new Command<string>(value =>
            {
                var atIndex = this.Product.PhoneNumber.IndexOf("@", StringComparison.Ordinal);
                if (atIndex >= 0)
                    this.Product.PhoneNumber = this.Product.PhoneNumber.Remove(atIndex);
                this.Product.PhoneNumber += value;
                this.OnPropertyChanged("Product");
                App.Initializer.TimeoutTimer.Reset();
            });
        }

        /// <summary>
        /// Parses the product's '|'-separated amounts and sorts them, so "20|5|10" becomes 5, 10,
        /// 20. A blank or non-numeric segment makes decimal.Parse throw. A list of exactly one 0 is
        /// expanded with App.Initializer.CommonDenominations filtered to the reload limits. For
        /// example, limits 10 to 50 with common amounts 5, 10, 20 and 100 leave 10 and 20; the 0
        /// also survives when MinAmount is 0. If DenominationsList is null, Denominations stays
        /// null and gets no padding.
        /// </summary>
        private void AdjustDenominations()
        {
            var reloadDetails = App.Initializer.Database.GetReloadProduct(this.product);

            this.Denominations = this.product.DenominationsList?.Split('|').Select(decimal.Parse).ToList();
            this.Denominations?.Sort();

            if (this.Denominations != null && (this.Denominations.Count == 1 && this.Denominations[0] == 0))
            {
                if (reloadDetails != null)
                {
                    // Values added here are not sorted again; they keep the order of
                    // CommonDenominations.
                    this.Denominations.AddRange(App.Initializer.CommonDenominations);
                    this.Denominations.RemoveAll(x => x < reloadDetails.MinAmount || x > reloadDetails.MaxAmount);
                }
            }

            //20 is the number of rows for the keypad place holder. 
            //If the number of denominations is less, it won't flow.
            this.Denominations?.AddRange(new decimal[20]);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure: account length when the product
        /// asks for one, then amount, then email format.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            App.Initializer.CurrentProduct = this.product;

            if (product.AskPhoneNumber && product.PhoneNumber.Length < 8)
            {
                MessageBox.Show("You need to enter a valid account to reload."
                    + "\n\nUse the keypad on your screen to type the account you would like to reload.", "Invalid Account Number",
                    MessageBoxButton.OK, MessageBoxImage.Hand);

                return;
            }
            // This rejects no selection and also a selected 0, the value of every padding entry
            // added by AdjustDenominations.
            if (Product.SelectedAmount == 0)
            {
                MessageBox.Show("Select one of the available amounts to purchase.", "Invalid Amount", MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                return;
            }
            if (!IsValidNautaAddress())
            {
                MessageBox.Show("This product needs a valid NAUTA email address.", "Invalid Email", MessageBoxButton.OK,
                    MessageBoxImage.Hand);

                return;
            }


            App.Initializer.CurrentProduct = this.product;

            var addOrderRequest = new AddOrderRequest
            {
                Amount = this.product.SelectedAmount,
                ProductMainCode = this.product.Code,
                PhoneNumber = this.product.PhoneNumber
            };

            // For email-style products the email is sent upper-cased as AccountEmail, and the
            // lower-case text also stays in PhoneNumber.
            if (this.product.ExtraDetails == ExtraDetail.Nauta || this.product.ExtraDetails == ExtraDetail.CuballamaNauta)
            {
                addOrderRequest.AccountEmail = addOrderRequest.PhoneNumber.ToUpper();
            }

            // The dial code is prefixed only if the entry does not already start with it. For
            // example, dial code "53" and entry "12345678" give "5312345678".
            if (product.Type == ProductType.InternationalTopup)
            {
                if (!addOrderRequest.PhoneNumber.StartsWith(product.DialCode))
                    addOrderRequest.PhoneNumber = $"{product.DialCode}{product.PhoneNumber}";
            }

            if(this.product.ExtraDetails == ExtraDetail.Cuballama)
                NavigationService.Navigate(new ProductExtraDetailsPage(this.product, addOrderRequest));
            else
                NavigationService.Navigate(new PlaceOrderPage(null, addOrderRequest));
        }

        /// <summary>
        /// Products that are not email-style always pass. Otherwise, case ignored, the text must
        /// have something before the '@' and end with one of the two accepted domain suffixes.
        /// </summary>
        private bool IsValidNautaAddress()
        {
            if (this.product.ExtraDetails != ExtraDetail.Nauta && this.product.ExtraDetails != ExtraDetail.CuballamaNauta) return true;

            var pNumber = this.product.PhoneNumber.ToUpper();

            return !pNumber.StartsWith("@") && (
                    pNumber.EndsWith("@NAUTA.COM.CU") ||
                    pNumber.EndsWith("@NAUTA.CO.CU"));
        }

        /// <summary>
        /// The keyboard handler is attached on load and detached on the first navigation away, so
        /// the global hook stops feeding this page once it is left. The Navigating handler also
        /// detaches itself.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigating += this.NavigationService_Navigating;
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            this.NavigationService.Navigating -= this.NavigationService_Navigating;
        }

        /// <summary>
        /// Control characters are ignored. Products that are not email-style accept only digits and
        /// "DEL", while email-style products accept any other key. "DEL" deletes one character and
        /// every other key is added through AddCharCommand.
        /// </summary>
        private void Initializer_KeyboardHook(object sender, string key)
        {
            if (!string.IsNullOrEmpty(key) && char.IsControl(key[0]) && key != "DEL")
                return;
            var isPhoneOrEmail = this.product.ExtraDetails == ExtraDetail.Nauta || this.product.ExtraDetails == ExtraDetail.CuballamaNauta;
            if (!isPhoneOrEmail && !"1234567890".Contains(key) && key != "DEL")
                return;

            (key == "DEL" ? this.DeleteCharCommand : this.AddCharCommand).Execute(key.ToUpper());
        }
    }
}
