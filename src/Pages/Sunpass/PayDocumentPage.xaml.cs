/*
 * Runs a keypad-driven flow for paying toll documents. The user steps through a document number,
 * its confirmation and a license plate, then chooses to pay either the one requested document or
 * all pending ones. Keys arrive through the app-wide keyboard hook or the bound commands, and
 * ModifyActiveField sends each edit to the property that matches ActiveField. NextButton_Click
 * checks the current step and moves ActiveField forward by one. On the license plate step it first
 * awaits GetDocumentInformation, which fills amountToPay and the payment messages that
 * PayDocumentButton_Click later uses to build the order for PlaceOrderPage.
 */
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.Utilities;
using PrepaidMini.ModelServer;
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
    /// Interaction logic for PayDocumentPage.xaml
    /// </summary>
    public partial class PayDocumentPage : Page, INotifyPropertyChanged
    {
        private string documentId = "";
        private string confirmDocumentId = "";
        private string licensePlate = "";
        private string paymentOneMessage = "";
        private string paymentTwoMessage = "";
        private string feeAmountMessage = "";

        /// <summary>
        /// One shared instance: GetDocumentInformation reads DocInfoResponse from it after each
        /// server request, or writes a canned response into it in demo mode.
        /// </summary>
        private TollsInfoRequest infoRequest = new TollsInfoRequest();
        /// <summary>
        /// Slot 0 holds the amount for the requested document and slot 1 the total of all unpaid
        /// documents. Both are zeroed before each lookup and on Clear, and slot 1 stays 0 when the
        /// server lists no unpaid documents.
        /// </summary>
        private double[] amountToPay = new double[2];

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Current step of the entry flow; NextButton_Click moves it forward by adding one to the
        /// enum value, and the change notification lets bindings follow the step.
        /// </summary>
        public ActiveFieldType ActiveField
        {
            get { return activeField; }
            set { activeField = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// These setters raise no PropertyChanged, so the constructor must assign the commands
        /// before it sets DataContext for bindings to see them.
        /// </summary>
        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        public string DocumentId
        {
            get { return documentId; }
            set { documentId = value; OnPropertyChanged(); }
        }
        public string ConfirmDocumentId
        {
            get { return confirmDocumentId; }
            set { confirmDocumentId = value; OnPropertyChanged(); }
        }
        public string LicensePlate
        {
            get { return licensePlate; }
            set { licensePlate = value; OnPropertyChanged(); }
        }

        private ActiveFieldType activeField;
        private Visibility isNextVisible;

        private string busyMessage;
        /// <summary>
        /// Loaded once in InitializeProduct; its Fee feeds the fee message and the order, and its
        /// Code becomes the order's product code.
        /// </summary>
        private TollProduct sunpassDocument;

        public Visibility IsNextVisible
        {
            get { return isNextVisible; }
            set { isNextVisible = value; OnPropertyChanged(); }
        }

        public string BusyMessage
        {
            get { return busyMessage; }
            set { busyMessage = value; OnPropertyChanged(); }
        }

        public string PaymentOneMessage
        {
            get { return paymentOneMessage; }
            set { paymentOneMessage = value; OnPropertyChanged(); }
        }

        public string PaymentTwoMessage
        {
            get { return paymentTwoMessage; }
            set { paymentTwoMessage = value; OnPropertyChanged(); }
        }

        public string FeeAmountMessage
        {
            get { return feeAmountMessage; }
            set { feeAmountMessage = value; OnPropertyChanged(); }
        }

        public PayDocumentPage()
        {
            InitializeComponent();
            // Must run before any lookup or payment, since both read sunpassDocument.
            InitializeProduct();
            InitializeKeyboardCommands();
            DataContext = this;

            // Reset Timeout on start of page
            App.Initializer.TimeoutTimer.Reset();
        }

        private void InitializeProduct()
        {
            sunpassDocument = App.Initializer.Database.GetSunPassProduct(SunPassDocument);

            // Replaces whatever CurrentProduct an earlier page set; only the fee comes from the
            // database record, and the name, fee type, ID and type are fixed values for document
            // payments.
            App.Initializer.CurrentProduct = new Product();
            App.Initializer.CurrentProduct.Name = "SUNPASS Document Payment";
            App.Initializer.CurrentProduct.Fee = sunpassDocument.Fee;
            App.Initializer.CurrentProduct.FeeType = 22;
            App.Initializer.CurrentProduct.ID = -7001;
            App.Initializer.CurrentProduct.Type = ProductType.SunPassDocument;
        }

        private void InitializeKeyboardCommands()
        {
            // Add appends the command parameter to the active field; the delete command clears the
            // field when its parameter is CLR and otherwise removes one trailing character.
            AddCharCommand = new Command<string>((value) => { ModifyActiveField(value, EditActionType.Add); });
            DeleteCharCommand = new Command<string>((value) =>
            {
                if (value == "CLR") { ModifyActiveField(null, EditActionType.Clear); return; }
                ModifyActiveField(null, EditActionType.Remove);
            });
        }

        /// <summary>
        /// Resets the inactivity timer on every edit, then writes the edited text back through the
        /// matching property so bindings update. On this page the Amount step edits LicensePlate.
        /// On the Payment step nothing is edited and the value comes back unchanged.
        /// </summary>
        private string ModifyActiveField(string value, EditActionType action)
        {
            // Reset the time to keep the customer going
            App.Initializer.TimeoutTimer.Reset();

            switch (activeField)
            {
                case ActiveFieldType.Account:
                    return DocumentId = EditActiveField(DocumentId, value, action);
                case ActiveFieldType.Confirmation:
                    return ConfirmDocumentId = EditActiveField(ConfirmDocumentId, value, action);
                case ActiveFieldType.Amount:
                    return LicensePlate = EditActiveField(LicensePlate, value, action);
                default:
                    return value;
            }
        }

        /// <summary>
        /// Every call on this page keeps the default maxLength of 0, which means no length cap.
        /// Remove clamps the length at 0, so "AB" becomes "A", then "", and then stays "".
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

        /// <summary>
        /// The Payment step, or any value not listed, counts as empty, so Next there only shows the
        /// empty-field message and does not advance.
        /// </summary>
        private bool IsActiveFieldEmpty()
        {
            switch (ActiveField)
            {
                case ActiveFieldType.Account:
                    return string.IsNullOrEmpty(DocumentId);
                case ActiveFieldType.Confirmation:
                    return string.IsNullOrEmpty(ConfirmDocumentId);
                case ActiveFieldType.Amount:
                    return string.IsNullOrEmpty(LicensePlate);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The empty checks here repeat the test NextButton_Click has already passed. The
        /// confirmation step is valid only when string.Compare returns 0, a case-sensitive
        /// comparison, and a mismatch keeps the user on that step.
        /// </summary>
        private bool IsActiveFieldValid()
        {
            bool isValid = true;

            switch (ActiveField)
            {
                case ActiveFieldType.Account:
                    if (DocumentId.Length == 0)
                    {
                        MessageBox.Show("The document number cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        isValid = false;
                    }
                    break;
                case ActiveFieldType.Confirmation:
                    isValid = string.Compare(DocumentId, ConfirmDocumentId) == 0;
                    if (!isValid)
                        MessageBox.Show("The document numbers do not match.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case ActiveFieldType.Amount:
                    if (LicensePlate.Length == 0)
                    {
                        MessageBox.Show("The License Plate number cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        isValid = false;
                    }
                    break;
                default:
                    break;
            }

            return isValid;
        }

        /// <summary>
        /// Declared async void as a WPF event handler. The order is: empty check, then validation,
        /// then on the license plate step an awaited server lookup. A failed lookup returns early
        /// so the step does not advance, and a successful one hides Next and moves on to Payment,
        /// where the pay buttons take over.
        /// </summary>
        private async void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsActiveFieldEmpty())
            {
                MessageBox.Show("This field cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (!IsActiveFieldValid())
                return;

            if (ActiveField == ActiveFieldType.Amount)
            {
                var success = await GetDocumentInformation();

                if (!success)
                    return;

                IsNextVisible = Visibility.Collapsed;
            }

            // Payment is the last enum value, so adding one there would give an undefined step.
            if (ActiveField != ActiveFieldType.Payment)
                ActiveField += 1;
        }

        /// <summary>
        /// Returns false only when the response status is not 200, after showing the server's error
        /// message. Because amounts and messages are reset first, a failed lookup leaves nothing
        /// stale from an earlier try. The finally block turns the busy indicator off even if the
        /// request throws.
        /// </summary>
        private async Task<bool> GetDocumentInformation()
        {
            bool isOkay = true;

            try
            {
                BusyIndicator.IsBusy = true;
                BusyMessage = "Requesting Document Information...";
                PaymentOneMessage = "";
                PaymentTwoMessage = "";
                FeeAmountMessage = "";
                amountToPay[0] = 0;
                amountToPay[1] = 0;

                // Demo mode skips the server and stores a fixed response: the requested document
                // costs 15.00 and four unpaid documents total 33.00 (15 + 5 + 10 + 3).
                if (App.Initializer.IsInDemoMode)
                {
                    infoRequest.DocInfoResponse = new SunPassDocsInfoResponse()
                    {
                        Status = 200,
                        Data = new SunPassDocData()
                        {
                            requestedDocumentField = new RequestedDocumentField()
                            {
                                documentPaymentAmountField = 15.00
                            },
                            unpaidDocumentListAmountField = 33.00,
                            unpaidDocumentListField = new List<UnpaidDocumentListField>()
                            {
                                new UnpaidDocumentListField() { documentPaymentAmountField = 15.00 },
                                new UnpaidDocumentListField() { documentPaymentAmountField = 5.00 },
                                new UnpaidDocumentListField() { documentPaymentAmountField = 10.00 },
                                new UnpaidDocumentListField() { documentPaymentAmountField = 3.00 }
                            }
                        }
                    };
                }
                else
                    await infoRequest.GetDocumentsToPay(new SunPassDocsInfoRequest()
                    {
                        DocumentId = DocumentId,
                        LicensePlate = LicensePlate,
                        MerchantId = App.Initializer.Merchant.MerchantId,
                        MerchantPassword = ""
                    });

                // Only continue if it was a successful request
                if (infoRequest.DocInfoResponse.Status != 200)
                {
                    isOkay = false;
                    MessageBox.Show("There was an error retrieving the documents from the server. Please try again later.\n\n" +
                                    $"ERROR: {infoRequest.DocInfoResponse.ErrorMessage}",
                                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    return isOkay;
                }

                // With the demo response this sets slot 0 to 15 and shows "Pay document amount"
                // followed by 15.00 formatted as currency for the current culture.
                amountToPay[0] = infoRequest.DocInfoResponse.Data.requestedDocumentField.documentPaymentAmountField;
                PaymentOneMessage = $"Pay document amount {amountToPay[0]:C2}";

                // Check if there were other docs found
                if ((infoRequest.DocInfoResponse.Data.unpaidDocumentListField?.Count ?? 0) > 0)
                {
                    // The null-conditional count treats a missing unpaid list as empty, which
                    // leaves slot 1 at 0 and PaymentTwoMessage blank. With the demo data the list
                    // has 4 entries, so the message offers 4 pending documents for 33.00.
                    amountToPay[1] = infoRequest.DocInfoResponse.Data.unpaidDocumentListAmountField;
                    PaymentTwoMessage = $"Pay your {infoRequest.DocInfoResponse.Data.unpaidDocumentListField.Count} pending documents for {amountToPay[1]:C2}";
                }

                // Reached only on a successful lookup, since the error branch returns before this.
                FeeAmountMessage = $"A convenience fee of {sunpassDocument.Fee:C2} will be added per document to pay.";
            }
            finally
            {
                BusyIndicator.IsBusy = false;
            }

            return isOkay;
        }

        /// <summary>
        /// Returns the page to its starting state: inputs and messages empty, both amounts zero and
        /// the first step active. It also makes Next visible again, and it is the only code here
        /// that does so after a lookup hid it.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset the values
            amountToPay[0] = 0;
            amountToPay[1] = 0;

            DocumentId = "";
            ConfirmDocumentId = "";
            LicensePlate = "";

            PaymentOneMessage = "";
            PaymentTwoMessage = "";
            FeeAmountMessage = "";

            IsNextVisible = Visibility.Visible;
            ActiveField = ActiveFieldType.Account;
        }

        /// <summary>
        /// The clicked button's Tag picks the amount. A Tag of "single" pays slot 0 with keyword
        /// Single, and any other Tag pays slot 1 with keyword All, so the demo data gives 15.00 or
        /// 33.00. The double amount is cast to decimal for the order.
        /// </summary>
        private void PayDocumentButton_Click(object sender, RoutedEventArgs e)
        {
            AddOrderRequest orderRequest = new AddOrderRequest()
            {
                AccountNumber = DocumentId,
                ProductMainCode = sunpassDocument.Code,
                Fee = sunpassDocument.Fee,
                Amount = (decimal)((sender as Button).Tag as string == "single" ? amountToPay[0] : amountToPay[1]),
                HasSunPassDocuments = true,
                LicensePlate = LicensePlate,
                PaymentKeyWord = (sender as Button).Tag as string == "single" ? "Single" : "All",
            };

            NavigationService.Navigate(new PlaceOrderPage(SunPassType.PayDocument, orderRequest));
        }

        #region Events
        /// <summary>
        /// The subscriptions made when the page loads are removed in NavigationService_Navigating,
        /// so the app-wide keyboard hook stops feeding this page once it navigates away.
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
        /// Ignores empty keys and keys that start with a control character. DEL goes to the delete
        /// command and removes one character, since only CLR clears. Every other key is uppercased
        /// and appended, so typing abc stores ABC.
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
