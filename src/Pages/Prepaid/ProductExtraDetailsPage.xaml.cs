/*
 * Collects extra order details that some products need before an order is placed; here, a sender
 * phone number typed on an on-screen numeric keypad or a physical keyboard. The constructor reads
 * the product's ExtraDetails value, sets visibility flags and builds the keypad commands, then
 * binds the page to itself. Keys from the app-wide keyboard hook are filtered and sent into the
 * same add and delete commands the on-screen keys use. Continue copies the number into the shared
 * order request, validates it and moves on to order placement.
 */
using System;
using PrepaidMini.Model.Database;
using PrepaidMini.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.Prepaid
{
    /// <summary>
    /// Interaction logic for ProductExtraDetailsPage.xaml
    /// </summary>
    public partial class ProductExtraDetailsPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets the add character command.
        /// </summary>
        /// <value>
        /// The add character command.
        /// </value>
        public ICommand AddCharCommand { get;  protected set; }

        /// <summary>
        /// Gets the delete character command.
        /// </summary>
        /// <value>
        /// The delete character command.
        /// </value>
        public ICommand DeleteCharCommand { get;  protected set; }

        private Product product;
        private ModelServer.AddOrderRequest orderRequest;

        public Product Product
        {
            get { return product; }
            set
            {
                product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        private string phoneNumber;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }
        /// <summary>
        /// These title and visibility properties raise no change notification, so they only take
        /// effect because the constructor sets them before DataContext is assigned.
        /// </summary>
        public string InputTitle { get; set; } = " ";
        public Visibility PhoneInputVisible { get; set; } = Visibility.Collapsed;
        public Visibility FullKeyboardVisible { get; set; } = Visibility.Collapsed;
        public Visibility NumericKeyboardVisible { get; set; } = Visibility.Collapsed;
        public ProductExtraDetailsPage(Product product, ModelServer.AddOrderRequest orderRequest)
        {
            this.product = product;
            this.orderRequest = orderRequest;
            InitializeComponent();
            // Must run before DataContext = this, because the bindings read the flags and commands
            // when the context is set; for a product without a recognised extra detail, the
            // commands stay null and every input stays collapsed.
            InitializeExtraDetails(product.ExtraDetails);
            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        private void InitializeExtraDetails(string extraDetails)
        {
            switch (extraDetails)
            {
                case ExtraDetail.Cuballama:
                    PhoneInputVisible = Visibility.Visible;
                    NumericKeyboardVisible = Visibility.Visible;
                    InputTitle = "Enter the Sender Phone Number";
                    InitializePhoneKeyboard();
                    break;
            }

        }

        private void InitializePhoneKeyboard()
        {
            // Any key except "@" is appended in lowercase, and every press restarts the inactivity
            // timer.
            AddCharCommand = new Command<string>(
            (value) =>
            {
                if (value != "@")
                {
                    PhoneNumber += value.ToLower();
                }
                App.Initializer.TimeoutTimer.Reset();
            });

            DeleteCharCommand = new Command<string>(
                (value) =>
                {
                    // CLR empties the number; any other value removes the last character, and a
                    // null or empty number is left as it is.
                    if (value == "CLR")
                    {
                        PhoneNumber = "";
                    }
                    else if (!string.IsNullOrEmpty(PhoneNumber))
                    {
                        PhoneNumber = PhoneNumber.Substring(0, PhoneNumber.Length - 1);
                    }
                    App.Initializer.TimeoutTimer.Reset();
                }
            );
        }

        private bool ValidateExtraDetails(string extraDetails)
        {
            switch (extraDetails)
            {
                case ExtraDetail.Cuballama:
                    // A null number counts as empty, and fewer than 8 characters fails: "1234567"
                    // (7) is rejected and "12345678" (8) passes. Products without a recognised
                    // extra detail always pass.
                    if ((PhoneNumber ?? "").Length < 8)
                    {
                        MessageBox.Show("You need to enter a valid phone number.",
                            "Invalid Phone Number",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        return false;
                    }
                    break;
            }

            return true;
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // The number is copied before validation, so the request holds whatever was typed even
            // when validation fails and the page stays.
            orderRequest.SenderPhoneNumber = PhoneNumber;
            if (ValidateExtraDetails(product.ExtraDetails))
            {
                NavigationService.Navigate(new PlaceOrderPage(null, orderRequest));
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscriptions are made on Loaded and undone in the Navigating handler, which also
            // detaches itself, so the page only receives hardware keys while shown and gets a
            // single subscription each time it loads again.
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
            // Control characters are dropped except the DEL token; while the numeric keypad is
            // shown, only keys contained in the digit string pass the second check.
            if (!string.IsNullOrEmpty(key) && Char.IsControl(key[0]) && key != "DEL")
            {
                return;
            }

            if (NumericKeyboardVisible == Visibility.Visible && !"1234567890".Contains(key) && key != "DEL")
            {
                return;
            }

            // Keys are uppercased before dispatch and AddCharCommand lowercases them again; the
            // null-conditional calls skip input when no keypad commands were built.
            if (key == "DEL")
            {
                DeleteCharCommand?.Execute(key.ToUpper());
            }
            else
            {
                AddCharCommand?.Execute(key.ToUpper());
            }
        }
    }
}
