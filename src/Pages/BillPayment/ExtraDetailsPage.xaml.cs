using PrepaidMini.Model.BillPayment;
using PrepaidMini.ModelServer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrepaidMini.Extensions;
using PrepaidMini.Utilities;

namespace PrepaidMini.Pages.BillPayment
{
    using ExtraDetail = Model.BillPayment.ExtraDetail;

    /// <summary>
    /// Interaction logic for ExtraDetailsPage.xaml
    /// </summary>
    public partial class ExtraDetailsPage : Page, INotifyPropertyChanged
    {
        #region Private Fields

        // The Biller and the Order being placed
        private readonly BPBillerDetail biller;
        /// <summary>
        /// orderRequest is filled in place in NextButton_Click and handed on to PlaceOrderPage. The
        /// reference is readonly; its contents are not.
        /// </summary>
        private readonly AddOrderRequest orderRequest;

        #endregion

        #region Public Properties

        // Property Changed Event
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        // Commands for the Keyboard
        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        // Extra Details to be Displayed and Filled
        List<ExtraDetail> details = new List<ExtraDetail>();
        /// <summary>
        /// List&lt;T&gt; raises no change events of its own, so every edit to an item below is
        /// followed by an explicit "Details" notification.
        /// </summary>
        public List<ExtraDetail> Details { get { return details; } set { details = value; OnPropertyChanged("Details"); } }

        // The Currently Selected ExtraDetail
        int activeField = 0;
        /// <summary>
        /// ActiveField indexes details and stays within 0..Count-1 while the list is non-empty:
        /// NextButton_Click only increments below the last index, and Clear resets it to 0.
        /// </summary>
        public int ActiveField { get { return activeField; } set { activeField = value; OnPropertyChanged("ActiveField"); } }

        #endregion

        #region Constructor

        // Creates a new instance of the page
        public ExtraDetailsPage(BPBillerDetail biller, AddOrderRequest orderRequest)
        {
            // Initialize the Components
            this.biller = biller;
            this.orderRequest = orderRequest;
            InitializeComponent();

            // Setup the Extra Details needed for the order
            InitializeKeyboardCommands();
            // InitializeExtraDetails reads biller and orderRequest, so both fields must be
            // assigned before this call.
            InitializeExtraDetails();

            // Setup the DataContext of the form
            this.DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        // Create the details that the user will fill in
        private void InitializeExtraDetails()
        {
            // Start a new list, so that the "Details" notification below shows the rebuilt fields
            details = new List<ExtraDetail>();

            // Insert the Correct Details
            if (biller.SenderNameRequired && orderRequest.Amount >= biller.SenderNameAmountRequired)
            {
                // Sender name is asked for only when the amount reaches the biller's threshold.
                // With a threshold of 500, an amount of 499.99 skips it and 500 includes it. The
                // order of these Adds is the order the customer fills the fields in.
                details.Add(new ExtraDetail() { Label = "Sender Name", Type = ExtraDetailType.SenderName });
            }
            if (biller.CustomerNameRequired)
            {
                details.Add(new ExtraDetail() { Label = "Name on Bill", Type = ExtraDetailType.CustomerName });
            }
            if (biller.AddInfoLabel1Required)
            {
                // Limits come from ParseInteger. A pair of zero limits turns the length check off
                // in NextButton_Click.
                details.Add(new ExtraDetail()
                {
                    Label = biller.AddInfoLabel1, 
                    Type = ExtraDetailType.AddInfo1,
                    MinLength = biller.AddInfoLabel1MinLength.ParseInteger(),
                    MaxLength = biller.AddInfoLabel1MaxLength.ParseInteger()
                });
            }
            if (biller.AddInfoLabel2Required)
            {
                details.Add(new ExtraDetail()
                {
                    Label = biller.AddInfoLabel2,
                    Type = ExtraDetailType.AddInfo2,
                    MinLength = biller.AddInfoLabel2MinLength.ParseInteger(),
                    MaxLength = biller.AddInfoLabel2MaxLength.ParseInteger()
                });
            }
            if (biller.AltLookUpRequired)
            {
                details.Add(new ExtraDetail()
                {
                    Label = biller.AltLookUpLabel,
                    Type = ExtraDetailType.AltLookup,
                    MinLength = biller.AltLookUpMinLength.ParseInteger(),
                    MaxLength = biller.AltLookUpMaxLength.ParseInteger()
                });
            }

            // Fire an event for the change
            OnPropertyChanged("Details");
        }

        // Initializes the Commands for Keyboard Interaction
        private void InitializeKeyboardCommands()
        {
            AddCharCommand = new Command<String>(value =>
            {
                App.Initializer.TimeoutTimer.Reset();
                // String concatenation treats a null Data as empty, so the first key works on a
                // fresh field.
                details[ActiveField].Data += value;
                OnPropertyChanged("Details");
            });
            DeleteCharCommand = new Command<String>(value =>
            {
                App.Initializer.TimeoutTimer.Reset();
                // "CLR" empties the field. Any other value drops one character, and Math.Max keeps
                // the Substring length from going to -1 on an empty field.
                if (value == "CLR")
                    details[ActiveField].Data = "";
                else
                    details[ActiveField].Data = details[ActiveField].Data?.Substring(0, Math.Max(0, details[ActiveField].Data.Length - 1));
                OnPropertyChanged("Details");
            });
        }

        #endregion

        #region Private Methods

        // Start Again
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset the Extra Details
            ActiveField = 0;
            // Rebuilds every detail from the biller, so all entered values are lost, not just the
            // current field.
            InitializeExtraDetails();
        }

        // Move to next detail or order
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Get the Length of the 'Current Detail'
            int length = details[ActiveField].Data?.Length ?? 0;

            // Make sure that the detail is not empty and within the correct boundaries
            if (length == 0)
            {
                MessageBox.Show("This field cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Both limits at zero means the biller set no length rule.
            if (details[ActiveField].MaxLength != 0 || details[ActiveField].MinLength != 0)
            {
                // Make sure they are correct the right way round
                if (details[ActiveField].MaxLength < details[ActiveField].MinLength)
                {
                    // Limits given backwards are swapped and stored on the detail: min 10 / max 4
                    // becomes 4..10, and later checks and the message use that order.
                    var temp = details[ActiveField].MinLength;
                    details[ActiveField].MinLength = details[ActiveField].MaxLength;
                    details[ActiveField].MaxLength = temp;
                }

                // Both bounds are inclusive. With 4..10, lengths 4 and 10 pass, and 3 and 11 fail.
                if (length > details[ActiveField].MaxLength || length < details[ActiveField].MinLength)
                {
                    MessageBox.Show(String.Format("The length of this field must be between {0} and {1} characters.", details[ActiveField].MinLength, details[ActiveField].MaxLength), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // If this is a name, check that it has two parts
            if (details[ActiveField].Type == ExtraDetailType.SenderName || details[ActiveField].Type == ExtraDetailType.CustomerName)
            {
                // Counts space-separated words and ignores repeated spaces. "ANN  LEE" gives 2
                // parts, while a single word is rejected.
                var parts = String.IsNullOrEmpty(details[ActiveField].Data) ? new string[] { } : details[ActiveField].Data.Trim().Split(' ').Where(x => !String.IsNullOrEmpty(x)).ToArray();
                if (parts.Count() < 2)
                {
                    MessageBox.Show("You need to write the First and Last Name in this field.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            // Move to next field or onto the order page (if all fields complete).
            if (ActiveField == details.Count - 1)
            {
                // Fill out the info on the order
                orderRequest.AddInfo1 = details.FirstOrDefault(x => x.Type == ExtraDetailType.AddInfo1)?.Data;
                // Fields the biller did not ask for come out as null through the ?. operator.
                orderRequest.AddInfo2 = details.FirstOrDefault(x => x.Type == ExtraDetailType.AddInfo2)?.Data;
                orderRequest.AltAccountNumber = details.FirstOrDefault(x => x.Type == ExtraDetailType.AltLookup)?.Data;
                orderRequest.CustomerName = details.FirstOrDefault(x => x.Type == ExtraDetailType.CustomerName)?.Data;
                orderRequest.SenderName = details.FirstOrDefault(x => x.Type == ExtraDetailType.SenderName)?.Data;

                // Adjust the Names to "FirstName LastName"
                orderRequest.CustomerName = AdjustNames(orderRequest.CustomerName);
                // AdjustNames keeps the first and last word of a three-word name, so "JOHN A
                // SMITH" becomes "JOHN SMITH". Two words are kept, four or more are only
                // re-spaced, and null stays null.
                orderRequest.SenderName = AdjustNames(orderRequest.SenderName);

                // Move onto the Order Confirmation Page
                NavigationService.Navigate(new PlaceOrderPage(biller, orderRequest));
            }
            else ActiveField++;
        }

        // Adjust names entered into "FirstName LastName", Removes Middle Initial
        private string AdjustNames(string name)
        {
            // Check that there is a name
            if (String.IsNullOrEmpty(name))
                return name;

            // Split the Name into the Parts
            var parts = name.Trim().Split(' ').Where(x => !String.IsNullOrEmpty(x)).ToArray();

            // If the name has two parts, return they "FirstName LastName"
            if (parts.Count() == 2) return $"{parts[0]} {parts[1]}";

            // Return the First and Last Name
            if (parts.Count() == 3) return $"{parts[0]} {parts[2]}";

            // Otherwise, join together all the parts.
            else return String.Join(" ", parts);
        }

        // Page Loaded
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // With no extra fields the page moves straight on, and the hooks below are never
            // subscribed.
            if (details.Count == 0)
            {
                NavigationService.Navigate(new PlaceOrderPage(biller, orderRequest));
            }
            else
            {
                // Subscribe to Events
                NavigationService.Navigating += NavigationService_Navigating;
                // Both subscriptions are removed in NavigationService_Navigating, so keys stop
                // reaching this page once it is left.
                App.Initializer.KeyboardHook += Initializer_KeyboardHook;
            }
        }

        // Navigating
        private void NavigationService_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Unsubscribe to events
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            // The handler removes itself, so it runs once per visit to the page.
            NavigationService.Navigating -= NavigationService_Navigating;
        }

        // Keyboard Hook Event
        private void Initializer_KeyboardHook(object sender, string key)
        {
            // Fix the key press
            if (String.IsNullOrEmpty(key) || Char.IsControl(key[0])) return;
            // Empty keys and control characters are dropped above. "DEL" deletes, and any other
            // key is appended upper-cased.
            var command = (key == "DEL") ? DeleteCharCommand : AddCharCommand;
            command.Execute(key.ToUpper());
        }

        #endregion
    }
}
