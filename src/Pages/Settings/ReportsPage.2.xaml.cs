/*
 * Fetches a sales report for a chosen date or date range, shows it as text and lets the user email
 * or print it. The date pickers change StartDate and EndDate and refresh the download title. A
 * report-type button calls DownloadReport, which builds a request with the merchant, terminal,
 * device and cashier identity. The response comes from the server or, in demo mode, from the demo
 * report generator, and its ticket is stored in SalesReport. Setting SalesReport also sets
 * IsReportAvailable, and the delivery buttons read SalesReport to build an email body or a printed
 * document.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.Settings
{
    /// <summary>
    /// Interaction logic for ReportsPage.xaml
    /// </summary>
    public partial class ReportsPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged ( [CallerMemberName] string propertyName = null )
        {
            PropertyChanged?.Invoke ( this, new PropertyChangedEventArgs ( propertyName ) );
        }

        /// <summary>
        /// Visibility of the busy indicator: it starts hidden rather than collapsed and is set
        /// visible only while DownloadReport runs.
        /// </summary>
        public Visibility IsActivityOn
        {
            get { return isActivityOn; }
            set
            {
                isActivityOn = value;

                OnPropertyChanged ( "IsActivityOn" );
            }
        }

        public string SalesReport
        {
            get { return salesReport; }
            set
            {
                salesReport = value;

                OnPropertyChanged ( "SalesReport" );

                // Any non-empty report marks it available, and assigning an empty string marks it
                // unavailable.
                IsReportAvailable = !string.IsNullOrEmpty ( salesReport );
            }
        }

        public string DownloadTitle
        {
            get { return downloadTitle; }
            set
            {
                downloadTitle = value;

                OnPropertyChanged ( "DownloadTitle" );
            }
        }

        public bool IsReportAvailable
        {
            get { return isReportAvailable; }
            set
            {
                isReportAvailable = value;

                OnPropertyChanged ( "IsReportAvailable" );
            }
        }

        /// <summary>
        /// Plain properties with no change notification, both starting at the current date and
        /// time. DownloadReport and GetDownloadButtonTitle read whatever value they hold when
        /// called.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Now;

        public DateTime EndDate { get; set; } = DateTime.Now;

        public Visibility IsTextVisible { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// Cashier filter sent with each report request. SettingsPage passes null for
        /// administrators.
        /// </summary>
        string cashierNumber;
        string downloadTitle;
        bool isReportAvailable;

        Visibility isActivityOn = Visibility.Hidden;
        string salesReport = "";

        public ReportsPage ( string cashierNumber )
        {
            this.cashierNumber = cashierNumber;

            // Assigned to the field before bindings exist, so no change event is needed for the
            // initial title.
            downloadTitle = GetDownloadButtonTitle ();

            InitializeComponent ();

            DataContext = this;

            App.Initializer.TimeoutTimer.Reset ();
        }

        protected async Task DownloadReport( ReportType reportType)
        {
            try
            {
                // The indicator is hidden after the try/catch, so it is turned off on success and
                // on failure alike.
                IsActivityOn = Visibility.Visible;

                var request = new ModelServer.ReportRequest
                {
                    MerchantId      = App.Initializer.Merchant.MerchantId,
                    TerminalId      = App.Initializer.Merchant.TerminalId,
                    SerialNumber    = App.Initializer.DeviceIdentifier,

                    DateType = (int)reportType,

                    Cashier = cashierNumber
                };

                // A day report sends StartDate as both ends, a range sends StartDate and EndDate,
                // and any other report type sends no dates. Dates use the current culture's short
                // date pattern.
                if ( reportType == ReportType.Day )
                {
                    request.StartDate = StartDate.ToShortDateString ();
                    request.EndDate = StartDate.ToShortDateString ();
                }
                else if ( reportType == ReportType.Range )
                {
                    request.StartDate = StartDate.ToShortDateString ();
                    request.EndDate = EndDate.ToShortDateString ();
                }

                var remoteCommand = new RemoteCommand ( request );

                // In demo mode no request leaves the device: a response with status 200 and a
                // generated ticket is built locally from the same request.
                if ( App.Initializer.IsInDemoMode )
                {
                    remoteCommand.OrderResponse = new ModelServer.CommandResponse
                    {
                        Status = 200,

                        Ticket = App.Initializer.DemoModeReport.GenerateDemoReport ( request )
                    };
                }
                else
                {
                    await remoteCommand.RequestRemoteReport ();
                }

                // Any non-200 status becomes an exception, so it reaches the same message box as
                // network failures, with the server's error message appended.
                if ( remoteCommand.OrderResponse.Status != 200 )
                {
                    throw new Exception ( remoteCommand.OrderResponse.ErrorMessage );
                }

                // The ticket uses '^' as a line separator, so "A^B" becomes two lines. The print
                // path later splits the report on '\n'.
                SalesReport = remoteCommand.OrderResponse.Ticket.Replace ( "^", "\n" );

                // Scrolls the report view back to the top for each new report.
                reportControl.ScrollToHome ();
            }
            catch ( Exception ex )
            {
                MessageBox.Show ( "There was an error placing your order !\n" +
                    $"Please check if you are connected to the internet.\n\nERROR: {ex.Message}",

                    "Error", MessageBoxButton.OK, MessageBoxImage.Hand );
            }

            IsActivityOn = Visibility.Hidden;
        }

        string GetDownloadButtonTitle ()
        {
            // Compares dates only, so equal days with different times still give the single-day
            // title.
            if ( StartDate.Date == EndDate.Date )
            {
                return $"Download report for {StartDate:MMMMM dd, yyyy}";
            }

            return $"Download report from {StartDate:MMMMM dd, yyyy} to {EndDate:MMMMM dd, yyyy}";
        }

        private void DateButton_Click ( object sender, RoutedEventArgs e )
        {
            // The button's content is a StackPanel whose second child is the date picker to open.
            StackPanel panel = ( sender as Button ).Content as StackPanel;

            DatePicker datePicker = panel.Children [ 1 ] as DatePicker;

            datePicker.IsDropDownOpen = true;
        }

        private async void ReportTypeButton_Click ( object sender, RoutedEventArgs e )
        {
            // The button's Tag holds the ReportType value as an integer string, and a non-numeric
            // Tag makes int.Parse throw.
            await DownloadReport ( (ReportType)int.Parse ( ( sender as Button ).Tag as string ) );
        }

        private void DatePicker_SelectedDateChanged ( object sender, SelectionChangedEventArgs e )
        {
            var picker = sender as DatePicker;

            // Tag "0" marks the start picker, and changing it clamps the end picker. Changing the
            // end picker only refreshes the title.
            if ( ( picker.Tag as string ) == "0" )
            {
                endPickDate.BlackoutDates.Clear ();

                // The handler is detached while the end picker is adjusted, so setting its
                // SelectedDate does not re-enter this method.
                endPickDate.SelectedDateChanged -= DatePicker_SelectedDateChanged;

                if ( StartDate > EndDate )
                {
                    endPickDate.SelectedDate = StartDate;
                }

                // Blacks out every date before the start. For example, a start on day 10 leaves
                // day 10 as the earliest selectable end.
                endPickDate.BlackoutDates.Add ( new CalendarDateRange ( DateTime.MinValue, StartDate.AddDays ( -1.0d ) ) );

                endPickDate.SelectedDateChanged += DatePicker_SelectedDateChanged;
            }

            DownloadTitle = GetDownloadButtonTitle ();
        }

        private void DeliveryButton_Click ( object sender, RoutedEventArgs e )
        {
            string delivery = ( sender as Button ).Tag as string;

            // Email reuses the last successfully used address if the user confirms. Otherwise an
            // input page is shown, and its Return event delivers the typed address to SendEmail.
            if ( delivery == "email" )
            {
                EmailService service = new EmailService ();

                if ( !string.IsNullOrEmpty ( App.Initializer.LastEmailEntered ) &&
                      MessageBox.Show ( $"Do you want to send the report to the last address used ? ({App.Initializer.LastEmailEntered}) ",
                      "Question", MessageBoxButton.YesNo, MessageBoxImage.Question ) == MessageBoxResult.Yes )
                {
                    SendEmail ( this, new ReturnEventArgs<string> { Result = App.Initializer.LastEmailEntered } );
                }
                else
                {
                    UserInputPage uip = new UserInputPage ( "Enter Email Address", 255, false, false, false );

                    uip.Return += SendEmail;

                    NavigationService.Navigate ( uip );
                }
            }
            else if ( delivery == "text" )
            {
            }
            else if ( delivery == "print" )
            {

                PrintDialog dialog = new PrintDialog ();

                if ( dialog.ShowDialog ()==true)
                {
                    // The document is sized to the printer's printable area with 40 units of
                    // padding.
                    FlowDocument document = new FlowDocument ();

                    document.PageHeight = dialog.PrintableAreaHeight;
                    document.PageWidth = dialog.PrintableAreaWidth;
                    document.PagePadding = new Thickness ( 40.0d );

                    // Each report line becomes its own zero-margin paragraph, so the lines stay
                    // tightly stacked as on screen.
                    string [] lines = SalesReport.Split ( '\n' );

                    foreach ( var line in lines )
                    {
                        Paragraph paragraph = new Paragraph ();

                        paragraph.Margin = new Thickness ( 0.0d );

                        paragraph.Inlines.Add ( new Run ( line ) );

                        document.Blocks.Add ( paragraph );
                    }

                    IDocumentPaginatorSource paginatorSource = document as IDocumentPaginatorSource;

                    DocumentPaginator paginator = paginatorSource.DocumentPaginator;

                    dialog.PrintDocument ( paginator, "Sales Report" );
                }
            }
        }

        private async void SendEmail ( object origin, ReturnEventArgs<string> result )
        {
            // The address is remembered only after a successful send, so an address that failed is
            // not offered next time.
            EmailService service = new EmailService ();

            await service.Send ( result.Result, "Sales Report", SalesReport );

            if ( !service.SuccessfullySent )
            {
                MessageBox.Show ( "There was an error sending your email.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand );
            }
            else
            {
                MessageBox.Show ( "Your sales report was successfully sent !", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk );

                App.Initializer.LastEmailEntered = result.Result;
            }
        }
    }
}
