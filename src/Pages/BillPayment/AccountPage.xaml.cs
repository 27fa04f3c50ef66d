/*
 * Drives the bill-payment entry page, where the customer types an account number, types it again
 * to confirm, and then enters an amount on an on-screen or hooked hardware keyboard. Key presses
 * reach one shared editor through AddCharCommand and DeleteCharCommand, and that editor writes
 * into whichever field ActiveField points at. The Next button checks the current field against the
 * biller's limits before moving ActiveField forward. On the amount step it builds an
 * AddOrderRequest and navigates to either the extra-details page or the place-order page. The fee
 * comes from up to three payment-option columns, and Total is amount plus fee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

using PrepaidMini.Extensions;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for AccountPage.xaml
    /// </summary>
    public partial class AccountPage : Page, INotifyPropertyChanged
    {
        #region Data Structures

        // Define the event handler
        public event PropertyChangedEventHandler PropertyChanged;

        // Invoke the event handler when the PropertyChanged state for a particular field is invoked
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }
        
        public string Account
        {
            get { return account; }
            set
            {
                account = value;
                OnPropertyChanged("Account");
            }
        }

        public string ConfirmAccount
        {
            get { return confirmAccount; }
            set
            {
                confirmAccount = value;
                OnPropertyChanged("ConfirmAccount");
            }
        }

        public string Amount
        {
            // The getter formats the decimal as currency, so bindings and EditActiveField see text
            // such as "$12.50", while validation and the order request use the parsed amount
            // field.
            get { return $"{amount:C2}"; }
            set
            {
                amount = value.ParseCurrency();
                OnPropertyChanged("Amount");
                // Total is derived from amount and fee, so every change to either one also raises
                // Total so its binding refreshes.
                OnPropertyChanged("Total");
            }
        }

        public string Fee
        {
            get { return $"{fee:C2}"; }
            set
            {
                fee = value.ParseCurrency();
                OnPropertyChanged("Fee");
                OnPropertyChanged("Total");
            }
        }

        public string Total
        {
            get 
            {
                // Recomputed on every read, so the shown total always equals amount plus fee; for
                // example, 20.00 plus a 1.50 fee displays $21.50.
                total = amount + fee;
                return $"{total:C2}";
            }
            set
            {
                total = value.ParseCurrency();
                OnPropertyChanged("Total");
            }
        }

        public ActiveFieldType ActiveField
        {
            get { return activeField; }
            set
            {
                activeField = value;
                OnPropertyChanged("ActiveField");
            }
        }

        // This list contains tuple pairs
        // <header for column, biller payment option>
        public List<Tuple<string, BPBillerPaymentOption>> PaymentOptions { get; set; }

        #endregion

        #region Instance Variables

        /// <summary>
        /// The biller whose limits, payment options and posting time drive this page; it is set
        /// once in the constructor.
        /// </summary>
        private readonly BPBillerDetail biller;

        private string account = "";
        private string confirmAccount = "";
        private decimal amount = decimal.Zero;
        private decimal fee = decimal.Zero;
        private decimal total = decimal.Zero;

        /// <summary>
        /// Input starts on the account field; NextButton_Click moves it forward and
        /// ClearButton_Click puts it back here.
        /// </summary>
        private ActiveFieldType activeField = ActiveFieldType.Account;

        #endregion

        #region Constructors

        public AccountPage(BPBillerDetail biller)
        {
            this.biller = biller;

            InitializeComponent();
            
            CreateKeyboardCommands();

            CreatePaymentOptions();

            // DataContext is set only after the commands and PaymentOptions exist, so the bindings
            // find them populated when they are first evaluated.
            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
            
        }

        #endregion

        #region Private Methods

        private void CreateKeyboardCommands()
        {
            // This command is formatted for those keys that should add a character to the currently active field.
            AddCharCommand = new Command<string>((value) =>
            {
                // Digits and letters go to whichever field is active at the moment the key
                // arrives.
                ModifyActiveField(value, EditActionType.Add);
            });

            // This command is formatted for those keys which will remove a single character or clear completely.
            DeleteCharCommand = new Command<string>((value) =>
            {
                // "CLR" empties the active field; any other value, including "DEL" from the
                // keyboard hook, removes one character.
                if (value == "CLR")
                {
                    ModifyActiveField(null, EditActionType.Clear);
                    return;
                }
                ModifyActiveField(null, EditActionType.Remove);
            });
        }

        private void CreatePaymentOptions()
        {
            // We create the list up front to ensure there is a non-null value for every single column regardless of data from the biller.
            PaymentOptions = new List<Tuple<string, BPBillerPaymentOption>>();

            // For each payment option available for this biller, delegate that to a particular UI column.
            for (int index = 0; index < 3; index++)
            {
                // A biller with fewer than three options yields null for the missing columns; for
                // example, two options give columns 0 and 1 filled and column 2 empty.
                BPBillerPaymentOption option = biller.PaymentOptions.Count > index ? biller.PaymentOptions[index] : null;
                // option will only be null when a biller presents less options than columns in our UI.
                // We will display empty columns instead of skipping them.
                if (option != null)
                {
                    // Select the description based on the clock
                    string desc = option.PaymentDescription;

                    // A negative interval means PostingDateTime has already passed.
                    TimeSpan interval = biller.PostingDateTime - DateTime.Now;

                    // if we're past the posting time use the cut off description
                    if (interval.TotalSeconds < 0)
                    {
                        desc = option.PaymentDescriptionAfterCutOff;
                    }
                    
                    // The column header joins the capitalized description and the option's fee,
                    // for example "Same day - $2.95".
                    PaymentOptions.Add(new Tuple<string, BPBillerPaymentOption>($"{desc.Capitalize()} - {option.FeeAmount:C2}", option));
                }
                else
                {
                    PaymentOptions.Add(new Tuple<string, BPBillerPaymentOption>(null, null));
                }
            }

            // Column 0 sets the starting fee; a biller with no payment option starts at no fee.
            Fee = (PaymentOptions[0].Item2?.FeeAmount ?? 0).FormatCurrency();
        }

        private string ModifyActiveField(string value, EditActionType action)
        {
            // Any edit restarts the inactivity timeout.
            App.Initializer.TimeoutTimer.Reset();

            // Depending on the currently active field, set the correct input value.
            switch (activeField)
            {
                case ActiveFieldType.Account:
                    // Each edit is written back through the property setter so the field's binding
                    // gets PropertyChanged; only the amount field has a length cap of 8
                    // characters.
                    return Account = EditActiveField(Account, value, action);

                case ActiveFieldType.Confirmation:
                    return ConfirmAccount = EditActiveField(ConfirmAccount, value, action);

                case ActiveFieldType.Amount:
                    return Amount = EditActiveField(Amount, value, action, 8);
            }

            return value;
        }

        private string EditActiveField(string field, string value, EditActionType action, int maxLength = 0)
        {
            switch (action)
            {
                // Remove the most recent character. setting minimum to 0 ensures we dont go over the bounds.
                case EditActionType.Remove:
                    // Math.Max keeps the length at or above 0, so removing from an empty field
                    // leaves "" and does not throw.
                    field = field.Substring(0, Math.Max(0, field.Length - 1));
                    break;

                // Clear the entire input
                case EditActionType.Clear:
                    field = "";
                    break;

                // Add a character.
                default:
                    // If we've exceeded the length allowed in this field, disallow it.
                    if (maxLength > 0 && field.Length >= maxLength)
                    {
                        SystemSounds.Beep.Play();
                        return field;
                    }

                    field += value;
                    break;
            }

            return field;
        }

        #endregion

        #region Event Handlers

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The radio button's Tag carries its payment option; a Tag that is not a
            // BPBillerPaymentOption gives null, and the fee is then left unchanged.
            decimal? fee = ((sender as RadioButton).Tag as BPBillerPaymentOption)?.FeeAmount;
            if (fee.HasValue)
            {
                Fee = fee?.FormatCurrency();
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsActiveFieldEmpty())
            {
                MessageBox.Show("This field cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // IsActiveFieldValid shows its own error message, so the handler just stops here.
            if (!IsActiveFieldValid()) return;

            // If we're on the amount, proceed to the next page, otherwise inch up to the next field
            if (ActiveField == ActiveFieldType.Amount)
            {
                AddOrderRequest orderRequest = new AddOrderRequest
                {
                    SystemType = "Pax",
                    AccountNumber = Account,
                    Amount = amount,
                    Fee = fee,
                    OrderDate = DateTime.Now.ToString(),
                    ProductMainCode = biller.ShortName,
                    VendorId = biller.LongName
                };

                // A sender name is needed only when the biller asks for one and the amount reaches
                // its threshold; for example, with a 500.00 threshold, a 600.00 payment goes to
                // ExtraDetailsPage.
                var isSender = biller.SenderNameRequired && amount >= biller.SenderNameAmountRequired;
                if (biller.FormFlag || biller.CustomerNameRequired || isSender)
                {
                    NavigationService.Navigate(new ExtraDetailsPage(biller, orderRequest));
                }
                else
                {
                    NavigationService.Navigate(new PlaceOrderPage(biller, orderRequest));
                }
            }

            // On the amount step the page has already navigated away, so ActiveField only moves
            // forward from the account and confirmation steps.
            if (ActiveField != ActiveFieldType.Amount)
            {
                // Moves to the next ActiveFieldType value, from account to confirmation and then
                // to amount.
                ActiveField++;
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset all fields
            Account = "";
            // Only the three inputs are reset; the fee chosen by the payment option stays as it
            // is.
            ConfirmAccount = "";
            Amount = "";

            // Reset the active field to the first already as if we've wiped the slate clean.
            ActiveField = ActiveFieldType.Account;
        }

        #endregion

        #region Private Helpers

        private bool IsActiveFieldEmpty()
        {
            switch (ActiveField)
            {
                case ActiveFieldType.Account:
                    return string.IsNullOrEmpty(Account);

                case ActiveFieldType.Confirmation:
                    return string.IsNullOrEmpty(ConfirmAccount);

                case ActiveFieldType.Amount:
                    return string.IsNullOrEmpty(Amount);
            }

            return true;
        }
        private bool IsActiveFieldValid()
        {
            bool result = false;
            switch(ActiveField)
            {
                case ActiveFieldType.Account:
                    result = Account.Length >= biller.AccountNumberMinLength && Account.Length <= biller.AccountNumberMaxLength;
                    // The length check is inclusive at both ends; for example, with min 10 and max
                    // 12, a 9-digit account fails and a 12-digit account passes.
                    if (!result)
                    {
                        var message = $"The Account Number must have between {biller.AccountNumberMinLength}" +
                            $" and {biller.AccountNumberMaxLength} digits.";
                        // When min and max are equal, a single exact-length message replaces the
                        // range wording.
                        if (biller.AccountNumberMinLength == biller.AccountNumberMaxLength)
                            message = $"The Account Number must have {biller.AccountNumberMinLength} digits.";
                        MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;
                case ActiveFieldType.Confirmation:
                    // The confirmation must match the account exactly, and this comparison is
                    // case-sensitive.
                    result = string.Compare(Account, ConfirmAccount) == 0;
                    if (!result) MessageBox.Show($"The account numbers do not match", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case ActiveFieldType.Amount:
                    result = amount >= biller.MinAmount && amount <= biller.MaxAmount;
                    if (!result)
                    {
                        var message = $"The Amount must be between {biller.MinAmount:C2} and {biller.MaxAmount:C2}.";
                        if (biller.MinAmount == biller.MaxAmount)
                            message = $"Your can only pay {biller.MinAmount:C2} to this account.";
                        MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (amount == 0)
                    {
                        MessageBox.Show("The Amount to be paid cannot be zero.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        result = false;
                    }
                    break;
            }
            return result;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The keyboard hook is attached only while the page is shown;
            // NavigationService_Navigating detaches it again.
            NavigationService.Navigating += NavigationService_Navigating;
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Both handlers are removed on leaving, so hardware keys no longer edit this page and
            // a later Loaded can attach them again without stacking duplicates.
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;

            NavigationService.Navigating -= NavigationService_Navigating;
            
        }

        private void Initializer_KeyboardHook(object sender, string key)
        {
            // Empty keys and control characters are ignored; "DEL" deletes one character, and
            // every other key is upper-cased before it is appended.
            if (string.IsNullOrEmpty(key) || char.IsControl(key[0])) return;
            
            (key == "DEL" ? DeleteCharCommand : AddCharCommand).Execute(key.ToUpper());
        }

        #endregion


    }
}
