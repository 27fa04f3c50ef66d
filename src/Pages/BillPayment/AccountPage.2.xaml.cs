/*
 * Collects a bill payment's account number, a repeat of that number and an amount, one field at a
 * time, from an on-screen keypad or a global keyboard hook. Keystrokes go through AddCharCommand
 * and DeleteCharCommand into ModifyActiveField, which edits whichever field ActiveField selects.
 * NextButton_Click checks the active field for emptiness and validity, then moves ActiveField to
 * its next integer value. On the amount step it builds an AddOrderRequest and navigates to
 * ExtraDetailsPage or PlaceOrderPage, depending on the biller's flags. The fee follows the checked
 * payment-option radio button, and the page binds to itself, so every setter raises
 * PropertyChanged.
 */
using PrepaidMini.Extensions;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for AccountPage.xaml
    /// </summary>
    public partial class AccountPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Money is held as decimals, while the bound string properties format these values on read
        /// and parse them on write.
        /// </summary>
        private decimal amount;
        private decimal fee;
        private decimal total;

        /// <summary>
        /// Supplies the account length limits, amount range, payment options, cut-off time and
        /// extra-detail flags that drive validation and navigation.
        /// </summary>
        private readonly BPBillerDetail biller;
        private ActiveFieldType activeField;
        private string account = "";
        private string confirmAccount = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountPage"/> class.
        /// </summary>
        public AccountPage(BPBillerDetail biller)
        {
            // Must be assigned before CreatePaymentOptions, which reads the biller's options and
            // posting time.
            this.biller = biller;

            InitializeComponent();

            CreateKeyboardCommands();
            CreatePaymentOptions();

            // Set only after PaymentOptions is filled, because that list raises no change
            // notification and bindings read it once when the DataContext appears.
            DataContext = this;

            // Reset the timeout timer.
            App.Initializer.TimeoutTimer.Reset();
        }

        #region Properties Section
        #region Notify Changes
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Command
        /// <summary>
        /// keyBoard_Clicked Command
        /// </summary>
        public ICommand AddCharCommand { get; protected set; }

        /// <summary>
        /// keyBoardDelete_Clicked Command
        /// </summary>
        public ICommand DeleteCharCommand { get; protected set; }

        #endregion

        /// <summary>
        /// Gets or sets the account.
        /// </summary>
        /// <value>The account.</value>
        public string Account
        {
            get
            {
                return account;
            }
            set
            {
                account = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the confirm account.
        /// </summary>
        /// <value>The confirm account.</value>
        public string ConfirmAccount
        {
            get
            {
                return confirmAccount;
            }
            set
            {
                confirmAccount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        /// <value>The amount.</value>
        public string Amount
        {
            get
            {
                // Keypad edits work on this formatted text, which includes any currency symbol and
                // separators, and the setter parses the result back. Since the getter always
                // returns formatted text, IsActiveFieldEmpty never sees the amount as empty; a
                // zero amount is rejected in IsActiveFieldValid instead.
                return string.Format("{0:C2}", amount);
            }
            set
            {
                amount = value.ParseCurrency();
                OnPropertyChanged();
                // Total is derived from amount, so bindings on it must be told to refresh as well.
                OnPropertyChanged(nameof(Total));
            }
        }

        /// <summary>
        /// Gets or sets the fee.
        /// </summary>
        /// <value>The fee.</value>
        public string Fee
        {
            get
            {
                return string.Format("{0:C2}", fee);
            }
            set
            {
                fee = value.ParseCurrency();
                OnPropertyChanged();
                OnPropertyChanged(nameof(Total));
            }
        }

        /// <summary>
        /// Gets or sets the total.
        /// </summary>
        /// <value>The total.</value>
        public string Total
        {
            get
            {
                // Total is recomputed on every read, so anything stored through its setter is
                // replaced on the next read; with amount 20 and fee 1.5 it returns 21.50 formatted
                // as currency.
                total = amount + fee;
                return string.Format("{0:C2}", total);
            }
            set
            {
                total = value.ParseCurrency();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the active field.
        /// </summary>
        /// <value>The active field.</value>
        public ActiveFieldType ActiveField
        {
            get
            {
                return activeField;
            }
            set
            {
                activeField = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the payment options.
        /// </summary>
        /// <value>The payment options.</value>
        public List<Tuple<string, BPBillerPaymentOption>> PaymentOptions { get; set; }
        #endregion

        #region Private Methods

        private void CreateKeyboardCommands()
        {
            // The command parameter is the key text, which is appended to the active field.
            AddCharCommand = new Command<string>((value) => ModifyActiveField(value, EditActionType.Add));
            DeleteCharCommand = new Command<string>((value) => {
                // "CLR" empties the field; any other parameter, including "DEL" from the keyboard
                // hook, removes the last character.
                if (value == "CLR") ModifyActiveField(null, EditActionType.Clear);
                else ModifyActiveField(null, EditActionType.Remove);
            });
        }

        private void CreatePaymentOptions()
        {
            PaymentOptions = new List<Tuple<string, BPBillerPaymentOption>>();

            // PaymentOptions always ends up with three entries; the slots past the biller's own
            // options are (null, null) pairs.
            for (int i = 0; i < 3; i++)
            {
                var option = biller.PaymentOptions.Count > i ? biller.PaymentOptions[i] : null;
                if (option != null)
                {
                    var description = option.PaymentDescription;
                    // When the posting time has already passed, the after-cut-off description is
                    // shown instead.
                    if ((biller.PostingDateTime - DateTime.Now).TotalSeconds < 0) description = option.PaymentDescriptionAfterCutOff;
                    // Item1 is the display label, made of the description followed by the fee
                    // formatted as currency; Item2 keeps the option for the radio button's Tag.
                    PaymentOptions.Add(new Tuple<string, BPBillerPaymentOption>($"{description.Capitalize()} - {option.FeeAmount:C2}", option));
                }
                else
                {
                    PaymentOptions.Add(new Tuple<string, BPBillerPaymentOption>(null, null));
                }
            }

            // A biller with no payment option has a null Item2 here and starts at no fee.
            Fee = (PaymentOptions[0].Item2?.FeeAmount ?? 0).FormatCurrency();
        }

        /// <summary>
        /// Returns the edited text of the active field, or returns value unchanged when ActiveField
        /// matches none of the three cases.
        /// </summary>
        private string ModifyActiveField(string value, EditActionType action)
        {
            // Reset the timeout timer.
            App.Initializer.TimeoutTimer.Reset();

            switch (activeField)
            {
                case ActiveFieldType.Account:
                    return Account = EditActiveField(Account, value, action);

                case ActiveFieldType.Confirmation:
                    return ConfirmAccount = EditActiveField(ConfirmAccount, value, action);

                case ActiveFieldType.Amount:
                    // The limit of 8 applies to the formatted text, so currency symbols and
                    // separators count toward it.
                    return Amount = EditActiveField(Amount, value, action, 8);
            }

            return value;
        }

        /// <summary>
        /// A maxLength of 0 means no limit. Removing from an empty field leaves it empty, and a
        /// full field beeps and comes back unchanged.
        /// </summary>
        private string EditActiveField(string field, string value, EditActionType action, int maxLength = 0)
        {
            if (action == EditActionType.Remove)
            {
                // For example, "123" becomes "12", and "" stays "" because the length is clamped
                // at 0.
                field = field.Substring(0, Math.Max(0, (field.Length - 1)));
            }
            else if (action == EditActionType.Clear)
            {
                field = "";
            }
            else
            {
                if (maxLength > 0 && field.Length >= maxLength)
                {
                    SystemSounds.Beep.Play();
                    return field;
                }

                field += value;
            }

            return field;
        }
        #endregion

        #region Control Events
        /// <summary>
        /// The radio button's Tag carries the option; a null option or a null fee leaves the
        /// current fee untouched.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var option = (sender as RadioButton).Tag as BPBillerPaymentOption;
            if (option?.FeeAmount != null) Fee = option.FeeAmount.Value.FormatCurrency();
        }

        /// <summary>
        /// Handles the Click event of the NextButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // The order matters here: the field must be non-empty, then valid, before the page
            // builds an order or moves to the next field.
            if (IsActiveFieldEmpty())
            {
                MessageBox.Show("This field cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!IsActiveFieldValid())
            {
                return;
            }

            // The last step submits the order; the amount and fee are taken from the decimal
            // fields, not from the formatted strings.
            if (ActiveField == ActiveFieldType.Amount)
            {
                var addOrderModel = new AddOrderRequest()
                {
                    SystemType = "Pax",
                    AccountNumber = Account,
                    Amount = amount,
                    Fee = fee,
                    OrderDate = DateTime.Now.ToString(),
                    ProductMainCode = biller.ShortName,
                    VendorId = biller.LongName
                };

                // A sender name is needed only when the biller requires one and the amount reaches
                // the biller's threshold.
                var checkIfRequiredExtraDetails = biller.SenderNameRequired && amount >= biller.SenderNameAmountRequired;
                if (biller.FormFlag || biller.CustomerNameRequired || checkIfRequiredExtraDetails) NavigationService.Navigate(new ExtraDetailsPage(biller, addOrderModel));
                else NavigationService.Navigate(new PlaceOrderPage(biller, addOrderModel));
            }

            // Advancing relies on the enum's integer order. After the amount step, ActiveField
            // stays on Amount and the method returns.
            if (ActiveField != ActiveFieldType.Amount) ActiveField = (ActiveFieldType)((int)ActiveField + 1);
            else return;
        }

        /// <summary>
        /// Handles the Click event of the ClearButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Every field is emptied and entry restarts at the account number.
            Account = "";
            ConfirmAccount = "";
            Amount = "";
            ActiveField = ActiveFieldType.Account;
        }
        #endregion

        #region Page Navigation Events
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

                default:
                    // An unrecognised field counts as empty, so Next cannot move past it.
                    return true;
            }
        }

        private bool IsActiveFieldValid()
        {
            var isValid = false;

            switch (ActiveField)
            {
                case ActiveFieldType.Account:
                    // Both limits are inclusive. With a minimum and maximum of 10, the message
                    // becomes "must have 10 digits".
                    isValid = Account.Length >= biller.AccountNumberMinLength && Account.Length <= biller.AccountNumberMaxLength;
                    if (!isValid)
                    {
                        var message = $"The Account Number must have between {biller.AccountNumberMinLength} and {biller.AccountNumberMaxLength} digits.";
                        if (biller.AccountNumberMinLength == biller.AccountNumberMaxLength) message = $"The Account Number must have {biller.AccountNumberMinLength} digits.";
                        MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    break;

                case ActiveFieldType.Confirmation:
                    // The two-argument Compare is culture-sensitive and case-sensitive, and only a
                    // result of 0 counts as a match.
                    isValid = string.Compare(Account, ConfirmAccount) == 0;
                    if (!isValid) MessageBox.Show("The account numbers do not match", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case ActiveFieldType.Amount:
                    // The range is inclusive; zero is rejected separately below, even when
                    // MinAmount is 0 or below.
                    isValid = amount >= biller.MinAmount && amount <= biller.MaxAmount;
                    if (!isValid)
                    {
                        var message = $"The Amount must be between {biller.MinAmount:C2} and {biller.MaxAmount:C2}.";
                        if (biller.MinAmount == biller.MaxAmount) message = $"Your can only pay {biller.MinAmount:C2} to this account.";
                        MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (amount == 0)
                    {
                        MessageBox.Show("The Amount to be paid cannot be zero.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        isValid = false;
                    }
                    break;
            }

            return isValid;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The handlers are attached on load and detached when navigation starts, so the hook
            // never types into a page that is leaving; a later Loaded attaches them again.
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
            // Empty keys and keys starting with a control character are dropped; "DEL" deletes,
            // and any other key is uppercased and appended.
            if (string.IsNullOrEmpty(key) || char.IsControl(key[0])) return;
            var button = key == "DEL" ? DeleteCharCommand : AddCharCommand;
            button.Execute(key.ToUpper());
        }
        #endregion
    }
}
