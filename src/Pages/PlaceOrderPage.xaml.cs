/*
 * Shows an order for confirmation and then carries it out. The constructor stamps the merchant,
 * terminal and device onto the request, adds the fee and tax, and picks the product name and
 * account to display based on the sender's type. On confirmation, YesButton_Click may first
 * collect a cashier number through UserInputPage. PlaceOrder then sends the order. If the merchant
 * can execute sales, or the app is in demo mode, ExecuteRemoteOrder runs it by ticket number and
 * opens the ticket page. Otherwise a placed message shows briefly before returning home.
 * PanelVisible selects the visible panel, and any failure shows an error box and returns to the
 * confirmation panel.
 */
using PrepaidMini.ModelServer;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PrepaidMini.Interfaces;

namespace PrepaidMini.Pages
{
    /// <summary>
    /// Interaction logic for PlaceOrderPage.xaml
    /// </summary>
    public partial class PlaceOrderPage : Page, INotifyPropertyChanged, IOrderPlacement
    {
        /// <summary>
        /// Holds the same request instance after AddFeesAndTaxesToOrder has changed it. It is used
        /// both for placing the order and, in demo mode, for building the sample ticket.
        /// </summary>
        private readonly AddOrderRequest orderRequest;

        private VisiblePanel panelVisible;
        private string productName = "";
        private string account = "";
        private bool accountVisible = true;
        private decimal amountWithTax = 0.0M;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public VisiblePanel PanelVisible
        {
            get => panelVisible;
            set
            {
                panelVisible = value;
                OnPropertyChanged(nameof(PanelVisible));
            }
        }

        public string ProductName
        {
            get => productName;
            set
            {
                productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        public string Account
        {
            get => account;
            set
            {
                account = value;
                OnPropertyChanged(nameof(Account));
            }
        }

        public bool AccountVisible
        {
            get => accountVisible;
            set
            {
                accountVisible = value;
                OnPropertyChanged(nameof(AccountVisible));
            }
        }

        public decimal AmountWithTax
        {
            get => amountWithTax;
            set
            {
                amountWithTax = value;
                OnPropertyChanged(nameof(AmountWithTax));
            }
        }

        /// <summary>
        /// The sender's type chooses what is displayed. A SunPassType or a BPBillerDetail takes the
        /// account from the request and gets a fixed or biller-based name; any other sender shows
        /// the current product's phone number as the account.
        /// </summary>
        public PlaceOrderPage(object sender, AddOrderRequest orderRequest)
        {
            InitializeComponent();

            this.orderRequest = AddFeesAndTaxesToOrder(orderRequest);

            // This default name comes from the current product and is overwritten below for
            // SunPass and bill payment.
            ProductName = App.Initializer.CurrentProduct?.Name ?? "";

            if (sender is SunPassType type)
            {
                Account = orderRequest.AccountNumber;
                ProductName = type == SunPassType.Replenishment ?
                                            "Sunpass Transponder Replenishment" :
                                            "Traffic Documents";
            }
            else if (sender is BPBillerDetail billerDetail)
            {
                Account = orderRequest.AccountNumber;
                ProductName = $"{billerDetail.LongName} BILL PAYMENT";
            }
            else
            {
                Account = App.Initializer.CurrentProduct.PhoneNumber;
            }

            // The account line is hidden when the account is null or empty.
            AccountVisible = !string.IsNullOrEmpty(Account);

            DataContext = this;

            // Restarts the inactivity timer when this page opens.
            App.Initializer.TimeoutTimer.Reset();
        }

        /// <summary>
        /// Worked example: Amount 20, a product with ID above 0, product Fee 5, FeeType Percentage
        /// and merchant Tax 7. Fee becomes 20*5/100 = 1, Tax becomes 20*7/100 = 1.4, and
        /// AmountWithTax becomes 22.4. When ID is 0 or below, Fee keeps whatever the request
        /// already held, and Tax stays 0.
        /// </summary>
        private AddOrderRequest AddFeesAndTaxesToOrder(AddOrderRequest orderRequest)
        {
            // With a null request the page keeps null and AmountWithTax stays 0.
            if (orderRequest == null)
            {
                return null;
            }

            orderRequest.MerchantId = App.Initializer.Merchant.MerchantId.ToString();
            orderRequest.TerminalId = App.Initializer.Merchant.TerminalId.ToString();
            orderRequest.SerialNumber = App.Initializer.DeviceIdentifier;

            orderRequest.Tax = 0.0M;

            // Keep this order: the product fee must be copied before the percentage step, which
            // reads Fee as a percent and overwrites it with a currency amount. With a Percentage
            // fee type and ID 0 or below, the fee already on the request is treated as the
            // percent.
            if (App.Initializer.CurrentProduct.ID > 0)
            {
                orderRequest.Fee = App.Initializer.CurrentProduct.Fee;
            }

            if (App.Initializer.CurrentProduct.FeeType == FeeType.Percentage)
            {
                orderRequest.Fee = orderRequest.Amount * orderRequest.Fee / 100;
            }

            if (App.Initializer.CurrentProduct.ID > 0)
            {
                orderRequest.Tax = orderRequest.Amount * App.Initializer.Merchant.Tax / 100;
            }

            AmountWithTax = orderRequest.Amount + orderRequest.Tax + orderRequest.Fee;

            return orderRequest;
        }

        /// <summary>
        /// Builds an execute request whose order number is the ticket returned when the order was
        /// placed. A null ticket becomes 0, and a non-numeric one makes int.Parse throw, which the
        /// catch in PlaceOrder handles.
        /// </summary>
        protected async Task ExecuteRemoteOrder(RemoteCommand order, string cashierNumber)
        {
            ExecuteOrderRequest request = new ExecuteOrderRequest
            {
                MerchantId = App.Initializer.Merchant.MerchantId,
                TerminalId = App.Initializer.Merchant.TerminalId,
                SerialNumber = App.Initializer.DeviceIdentifier,
                OrderNumber = int.Parse(order.OrderResponse.Ticket ?? "0"),
                CashierNumber = cashierNumber ?? "",
                SoftwareVersion = $"{Version.Number}",
                UpdateDate = App.Initializer.Merchant.LastUpdate,
            };

            // The placed order is replaced here, so from this point only the execute response is
            // read.
            order = new RemoteCommand(request);

            // Demo mode makes no remote call. It creates a status-200 response and takes the
            // ticket text from a demo ticket class chosen by product type. ProductsInCountry gets
            // no ticket, so the ticket page shows empty text, and any unlisted type falls back to
            // the pinless demo ticket.
            if (App.Initializer.IsInDemoMode)
            {
                Interfaces.IDemoTicket ticket = null;
                order.OrderResponse = new CommandResponse() { Status = 200 };

                switch (App.Initializer.CurrentProduct.Type)
                {
                    case ProductType.LongDistance:
                        ticket = new Model.Demo.PrepaidPin(orderRequest);
                        break;
                    case ProductType.Pinless:
                        ticket = new Model.Demo.PrepaidPinless(orderRequest);
                        break;
                    case ProductType.DomesticTopup:
                        ticket = new Model.Demo.PrepaidDomesticTopUp(orderRequest);
                        break;
                    case ProductType.InternationalTopup:
                        ticket = new Model.Demo.PrepaidInternationalTopUp(orderRequest);
                        break;
                    case ProductType.SunPass:
                        ticket = new Model.Demo.PrepaidSunPass(orderRequest);
                        break;
                    case ProductType.SunPassDocument:
                        ticket = new Model.Demo.PrepaidSunPassDocument(orderRequest);
                        break;
                    case ProductType.BillPayment:
                        ticket = new Model.Demo.PrepaidBillPayment(orderRequest);
                        break;
                    case ProductType.ProductsInCountry:
                        break;
                    default:
                        ticket = new Model.Demo.PrepaidPinless(orderRequest);
                        break;
                }

                order.OrderResponse.Ticket = ticket?.GetTicket();
            }
            else
            {
                await order.ExecuteRemoteOrder();
            }

            // A non-200 status throws with the response's error message, which PlaceOrder catches
            // and shows.
            if (order.OrderResponse.Status != 200)
            {
                throw new Exception(order.OrderResponse.ErrorMessage);
            }

            // The ticket text uses '^' as its line separator. Each one becomes a newline before
            // display, and a null ticket shows as empty text.
            NavigationService.Navigate(new TicketPage((order.OrderResponse.Ticket ?? "").Replace("^", "\n")));
        }

        protected async Task PlaceOrder(string cashierNumber)
        {
            try
            {
                // The placing panel is shown first, so IsPlacingOrder reports true while the
                // request is outstanding.
                PanelVisible = VisiblePanel.PlacingOrder;
                RemoteCommand order = new RemoteCommand(orderRequest);

                if (App.Initializer.IsInDemoMode)
                {
                    order.OrderResponse = new CommandResponse { Status = 200 };
                }
                else
                {
                    await order.PlaceRemoteOrder();
                }

                if (order.OrderResponse.Status == 200)
                {
                    // Execution follows placing only when CanExecuteSales is 1 or in demo mode.
                    // Otherwise the order stays placed, the placed panel shows for 2.5 seconds,
                    // and navigation unwinds to the first page in the history.
                    if (App.Initializer.Merchant.CanExecuteSales == 1 || App.Initializer.IsInDemoMode)
                    {
                        await ExecuteRemoteOrder(order, cashierNumber);
                    }
                    else
                    {
                        PanelVisible = VisiblePanel.OrderPlaced;
                        await Task.Delay(2500);
                        GoHome_Click(null, null);
                    }
                }
                else
                {
                    throw new Exception(order.OrderResponse.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // Errors from both placing and executing end here. After the message, the
                // confirmation panel returns so the user can try again.
                MessageBox.Show("There was an error placing your order !\n\n" +
                                $"ERROR: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                PanelVisible = VisiblePanel.Confirmation;
            }
        }

        /// <summary>
        /// A cashier number is requested only when CanExecuteSales is not 0 and the database
        /// reports available cashiers. In every other case the order is placed without one, and
        /// ExecuteRemoteOrder then sends an empty string.
        /// </summary>
        private async void YesButton_Click(object sender, RoutedEventArgs e)
        {
            if (App.Initializer.Merchant.CanExecuteSales == 0)
            {
                await PlaceOrder(null);
            }
            else if (!App.Initializer.Database.CashiersAvailable())
            {
                await PlaceOrder(null);
            }
            else
            {
                // Numeric entry of up to four characters.
                UserInputPage page = new UserInputPage("Enter Cashier Number", 4, true);
                page.Return += async (origin, result) =>
                {
                    // An unknown cashier number shows an error and no order is placed. A known
                    // number is passed on to PlaceOrder.
                    if (App.Initializer.Database.GetCashier(result.Result) == null)
                    {
                        MessageBox.Show("This cashier number does not exist.", "Invalid Cashier", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        await PlaceOrder(result.Result);
                    }
                };
                NavigationService.Navigate(page);
            }
        }

        /// <summary>
        /// Goes back repeatedly until nothing is left in the back history. PlaceOrder calls this
        /// with null arguments because neither argument is used.
        /// </summary>
        private void GoHome_Click(object sender, RoutedEventArgs e)
        {
            while (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService?.GoBack();
            }
        }

        /// <summary>
        /// Reports true only while the placing panel is the one showing.
        /// </summary>
        public bool IsPlacingOrder()
        {
            return panelVisible == VisiblePanel.PlacingOrder;
        }
    }
}
