/*
 * Declares the step and edit enums used by both SunPass pages, then runs a keypad-driven
 * replenishment flow. The user enters a transponder number, confirms it and enters an amount,
 * after which an order is built and PlaceOrderPage opens. Edits come from the keyboard hook or
 * bound commands and ModifyActiveField routes them to the property for the current step. Amount
 * and Fee are stored as decimals but exposed as currency text, and their setters also notify
 * Total. Confirming the transponder starts a background balance lookup that updates Balance on the
 * UI thread when it succeeds.
 */
using PrepaidMini.Extensions;
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using static PrepaidMini.Database.PrepaidDatabase;
using System.Windows.Threading;

namespace PrepaidMini.Pages.Sunpass
{
    /// <summary>
    /// The order of ActiveFieldType matters because the Next handlers advance by adding one. This
    /// page stops at Amount, while PayDocumentPage goes on to Payment.
    /// </summary>
    public enum ActiveFieldType { Account, Confirmation, Amount, Payment }
    public enum EditActionType { Add, Remove, Clear }
}

namespace PrepaidMini.Pages.Sunpass
{
    /// <summary>
    /// Interaction logic for ReplenishPage.xaml
    /// </summary>
    public partial class ReplenishPage : Page, INotifyPropertyChanged
    {
        private string account = "";
        private string confirmAccount = "";
        /// <summary>
        /// Backing decimals for the currency properties; total is recomputed from amount and fee
        /// whenever Total is read.
        /// </summary>
        private decimal amount;
        private decimal fee;
        private decimal total;
        private decimal balance;

        private ActiveFieldType activeField;
        private TollProduct sunpassProduct;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public string Account
        {
            get { return account; }
            set { account = value; OnPropertyChanged(); }
        }
        public string ConfirmAccount
        {
            get { return confirmAccount; }
            set { confirmAccount = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Exposed as currency text formatted from the decimal, so keypad edits work on that
        /// formatted text, which ParseCurrency turns back into a decimal. Every set also notifies
        /// Total, which depends on it.
        /// </summary>
        public string Amount
        {
            get { return $"{amount:C2}"; }
            set { amount = value.ParseCurrency(); OnPropertyChanged(); OnPropertyChanged(nameof(Total)); }
        }
        public string Fee
        {
            get { return $"{fee:C2}"; }
            set { fee = value.ParseCurrency(); OnPropertyChanged(); OnPropertyChanged(nameof(Total)); }
        }
        public string Total
        {
            // Each read overwrites total with amount + fee, so a value stored through the setter
            // lasts only until the next read. For example, an amount of 20 and a fee of 1.50 read
            // back as 21.50 in currency format.
            get { total = amount + fee; return $"{total:C2}"; }
            set { total = value.ParseCurrency(); OnPropertyChanged(); }
        }
        public decimal Balance
        {
            get { return balance; }
            set { balance = value; OnPropertyChanged(); }
        }

        public ActiveFieldType ActiveField
        {
            get { return activeField; }
            set { activeField = value; OnPropertyChanged(); }
        }

        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        public ReplenishPage()
        {
            InitializeComponent();
            InitializeSunpassProduct();
            InitializeKeyboardCommands();
            DataContext = this;

            // Reset Timeout on start of page
            App.Initializer.TimeoutTimer.Reset();
        }

        private void InitializeSunpassProduct()
        {
            sunpassProduct = App.Initializer.Database.GetSunPassProduct(SunPassReplenish);

            App.Initializer.CurrentProduct = new Product();
            App.Initializer.CurrentProduct.Name = "SUNPASS Replenishment";
            App.Initializer.CurrentProduct.Fee = sunpassProduct.Fee;
            App.Initializer.CurrentProduct.FeeType = 22;
            App.Initializer.CurrentProduct.ID = -7002;
            App.Initializer.CurrentProduct.Type = ProductType.SunPass;

            // Copied into the local field so Fee and Total include it before any amount is typed.
            fee = sunpassProduct.Fee;
            OnPropertyChanged(nameof(Fee));
        }

        private void InitializeKeyboardCommands()
        {
            AddCharCommand = new Command<string>((value) => { ModifyActiveField(value, EditActionType.Add); });
            DeleteCharCommand = new Command<string>((value) =>
            {
                if (value == "CLR") { ModifyActiveField(null, EditActionType.Clear); return; }
                ModifyActiveField(null, EditActionType.Remove);
            });
        }

        /// <summary>
        /// Resets the inactivity timer on each edit and writes the result back through the property
        /// for the current step; on any other step the value is returned unedited.
        /// </summary>
        private string ModifyActiveField(string value, EditActionType action)
        {
            // Reset the time to keep the customer going
            App.Initializer.TimeoutTimer.Reset();

            switch (activeField)
            {
                case ActiveFieldType.Account:
                    return Account = EditActiveField(Account, value, action);
                case ActiveFieldType.Confirmation:
                    return ConfirmAccount = EditActiveField(ConfirmAccount, value, action);
                case ActiveFieldType.Amount:
                    // Only the amount step is capped: at 8 characters of the formatted currency
                    // text, symbol and separators included, further keys are ignored.
                    return Amount = EditActiveField(Amount, value, action, 8);
                default:
                    return value;
            }
        }

        /// <summary>
        /// A maxLength of 0 means no cap, and Remove on an empty field leaves it empty because the
        /// length is clamped at 0.
        /// </summary>
        private string EditActiveField(string field, string value, EditActionType action, int maxLength = 0)
        {
            // Modify the field given the edit action
            if (action == EditActionType.Remove)
            {
                // Remove the character from the field
                field = field.Substring(0, Math.Max(0, field.Length - 1));
            }
            else if (action == EditActionType.Clear)
            {
                // Clear the field
                field = "";
            }
            else
            {
                // Add the character if allowed
                if (maxLength > 0 && field.Length >= maxLength)
                    return field;
                field += value;
            }

            return field;
        }

        private bool IsActiveFieldEmpty()
        {
            switch (ActiveField)
            {
                case ActiveFieldType.Account:
                    return string.IsNullOrEmpty(Account);
                case ActiveFieldType.Confirmation:
                    return string.IsNullOrEmpty(ConfirmAccount);
                // Amount always returns formatted text, so this step is never reported empty; a
                // zero amount is caught in IsActiveFieldValid instead.
                case ActiveFieldType.Amount:
                    return string.IsNullOrEmpty(Amount);
                default:
                    return true;
            }
        }

        private bool IsActiveFieldValid()
        {
            bool isValid = true;

            switch (ActiveField)
            {
                case ActiveFieldType.Account:
                    if (Account.Length == 0)
                    {
                        MessageBox.Show("The transponder number cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        isValid = false;
                    }
                    break;
                case ActiveFieldType.Confirmation:
                    // The two transponder numbers must be equal under string.Compare, a
                    // case-sensitive comparison, for the flow to advance.
                    isValid = string.Compare(Account, ConfirmAccount) == 0;
                    if (!isValid)
                        MessageBox.Show("The transponder numbers do not match.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case ActiveFieldType.Amount:
                    // Bounds are inclusive and come from the product record. With a minimum of 10
                    // and a maximum of 500, an amount of 5 fails with the range message, and equal
                    // bounds produce a message naming the single allowed amount. The zero check
                    // runs only after the range check passes, which for a zero amount needs a
                    // minimum of 0 or less.
                    isValid = amount >= sunpassProduct.MinAmount && amount <= sunpassProduct.MaxAmount;
                    if (!isValid)
                    {
                        var message = $"The amount must be between {sunpassProduct.MinAmount:C2} and {sunpassProduct.MaxAmount:C2}.";
                        if (sunpassProduct.MinAmount == sunpassProduct.MaxAmount)
                            message = $"Your can only pay {sunpassProduct.MinAmount:C2} to this account.";

                        MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (amount == 0)
                    {
                        MessageBox.Show("The Amount to be paid cannot be zero.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        isValid = false;
                    }
                    break;
                default:
                    break;
            }

            return isValid;
        }

        #region Events
        /// <summary>
        /// Balance is left as it is, so a balance from an earlier lookup stays until the next
        /// successful one.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            Account = "";
            ConfirmAccount = "";
            Amount = "";
            ActiveField = ActiveFieldType.Account;
        }
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsActiveFieldEmpty())
            {
                MessageBox.Show("This field cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!IsActiveFieldValid())
                return;

            // The balance lookup runs on a background task that is not awaited, so the step
            // advances at once. Balance is set through the dispatcher so the bound property
            // changes on the UI thread, and a status other than 200 leaves it unchanged.
            if (ActiveField == ActiveFieldType.Confirmation)
            {
                var infoRequest = new TollsInfoRequest();

                Task.Run(async () =>
                {
                    await infoRequest.GetTransponderBalance(new Model.Server.Tolls.SunPassTransInfoRequest()
                    {
                        TransporderNumber = Account,
                        MerchantId = App.Initializer.Merchant.MerchantId
                    });

                    if (infoRequest.TransInfoResponse.Status == 200)
                        Application.Current.Dispatcher.Invoke(() => Balance = infoRequest.TransInfoResponse.Data.CurrentBalanceField);
                });
            }

            // Builds the order from the parsed decimal amount and navigates away; the step is not
            // advanced, because the check below skips Amount.
            if (ActiveField == ActiveFieldType.Amount)
            {
                AddOrderRequest orderRequest = new AddOrderRequest()
                {
                    AccountNumber = Account,
                    ProductMainCode = sunpassProduct.Code,
                    Fee = sunpassProduct.Fee,
                    Amount = amount,
                    HasSunPassDocuments = false
                };
                NavigationService.Navigate(new PlaceOrderPage(SunPassType.Replenishment, orderRequest));
            }

            if (ActiveField != ActiveFieldType.Amount)
                ActiveField += 1;
        }

        /// <summary>
        /// The subscriptions made here are removed on the first navigation away, so the app-wide
        /// keyboard hook stops reaching this page.
        /// </summary>
        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            NavigationService.Navigating += NavigationService_Navigating;
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Unhook keyboard
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            NavigationService.Navigating -= NavigationService_Navigating;
        }

        /// <summary>
        /// Skips empty keys and control characters. DEL removes one character, and any other key is
        /// uppercased and appended to the active field.
        /// </summary>
        private void Initializer_KeyboardHook(object sender, string key)
        {
            if (string.IsNullOrEmpty(key) || char.IsControl(key[0]))
                return;
            (key == "DEL" ? DeleteCharCommand : AddCharCommand).Execute(key.ToUpper());
        }
        #endregion
    }
}
