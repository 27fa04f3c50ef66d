/*
 * Fetches a sales report for one cashier and delivers it by email or to a printer. A report-type
 * button calls DownloadReport. It builds a ReportRequest from the merchant, device and chosen
 * dates, gets the ticket from the demo report or the remote service, and stores it in SalesReport
 * with '^' turned into line breaks. Setting SalesReport also updates IsReportAvailable, and the
 * delivery handlers read SalesReport. The date pickers keep the end date from falling before the
 * start date and refresh the download button title.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using PrepaidMini.ModelServer;

namespace PrepaidMini.Pages.Settings
{
    /// <summary>
    /// Interaction logic for ReportsPage.xaml
    /// </summary>
    public partial class ReportsPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Public Properties

        public Visibility IsTextVisible { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// Visible while DownloadReport runs and hidden when it finishes, whether or not the
        /// download succeeded.
        /// </summary>
        public Visibility IsActivityOn 
        { 
            get
            {
                return isActivityOn;
            }
            
            set
            {
                isActivityOn = value;
                OnPropertyChanged("IsActivityOn");
            }
        }

        public string SalesReport
        {
            get
            {
                return salesReport;
            }

            set
            {
                salesReport = value;
                OnPropertyChanged("SalesReport");

                // Kept in step with the report text: a non-empty report makes it true and an empty
                // one false.
                IsReportAvailable = !string.IsNullOrEmpty(salesReport);
            }
        }

        public string DownloadTitle
        {
            get
            {
                return downloadTitle;
            }

            set
            {
                downloadTitle = value;
                OnPropertyChanged("DownloadTitle");
            }
        }

        /// <summary>
        /// Both dates start at the current time, and neither property raises a change notification.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Now;

        public DateTime EndDate { get; set; } = DateTime.Now;

        public bool IsReportAvailable
        {
            get
            {
                return isReportAvailable;
            }

            set
            {
                isReportAvailable = value;
                OnPropertyChanged("IsReportAvailable");
            }
        }

        #endregion

        #region Private Fields 

        private Visibility isActivityOn = Visibility.Hidden;

        private string salesReport = "";

        private bool isReportAvailable = false;

        /// <summary>
        /// Given by the caller and sent as the Cashier field of every request.
        /// </summary>
        private string cashierNumber;

        private string downloadTitle;

        #endregion

        public ReportsPage(string cashierNumber)
        {
            this.cashierNumber = cashierNumber;
            // Assigned to the field because nothing is bound yet. With both dates defaulting to
            // now, this gives the single-day title.
            downloadTitle = GetDownloadButtonTitle();

            InitializeComponent();
            DataContext = this;

            // Restarts the shared timeout timer when the page opens.
            App.Initializer.TimeoutTimer.Reset();
        }

        #region Protected Methods

        protected async Task DownloadReport(ReportType reportType)
        {
            try
            {
                IsActivityOn = Visibility.Visible;

                ReportRequest reportRequest = new ReportRequest()
                {
                    MerchantId = App.Initializer.Merchant.MerchantId,
                    TerminalId = App.Initializer.Merchant.TerminalId,
                    SerialNumber = App.Initializer.DeviceIdentifier,
                    DateType = (int)reportType,
                    Cashier = cashierNumber
                };

                // A Day report sends the start date as both ends, and a Range report sends both
                // dates. Any other type sends no dates.
                if (reportType == ReportType.Day)
                {
                    reportRequest.StartDate = StartDate.ToShortDateString();
                    reportRequest.EndDate = StartDate.ToShortDateString();
                }
                else if (reportType == ReportType.Range)
                {
                    reportRequest.StartDate = StartDate.ToShortDateString();
                    reportRequest.EndDate = EndDate.ToShortDateString();
                }

                RemoteCommand remoteCommand = new RemoteCommand(reportRequest);

                // Demo mode never contacts the server: it builds a status-200 response whose
                // ticket comes from the demo report.
                if (App.Initializer.IsInDemoMode)
                {
                    remoteCommand.OrderResponse = new CommandResponse()
                    {
                        Status = 200,
                        Ticket = App.Initializer.DemoModeReport.GenerateDemoReport(reportRequest)
                    };
                }
                else
                {
                    await remoteCommand.RequestRemoteReport();
                }

                // Any status other than 200 becomes an exception, so it reaches the same message
                // box as connection failures.
                if (remoteCommand.OrderResponse.Status != 200)
                {
                    throw new Exception(remoteCommand.OrderResponse.ErrorMessage);
                }

                // The ticket marks line breaks with '^'. After each download the text is shown
                // from the top.
                SalesReport = remoteCommand.OrderResponse.Ticket.Replace("^", "\n");
                reportControl.ScrollToHome();
            }
            catch (Exception ex)
            {
                MessageBox.Show("There was an error placing your order !\n" + string.Format("Please check if you are connected to the internet.\n\nERROR: {0}", ex.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Reached both after success and after a caught error, because the catch shows the
            // message and continues.
            IsActivityOn = Visibility.Hidden;
        }

        #endregion

        /// <summary>
        /// Builds the download button text. The MMMMM format writes the full month name, followed
        /// by the day and the four-digit year.
        /// </summary>
        private string GetDownloadButtonTitle()
        {
            // Compares the calendar days, not the time of day.
            if (StartDate.Date == EndDate.Date)
            {
                return string.Format("Download report for {0:MMMMM dd, yyyy}", StartDate);
            }
            else
            {
                return string.Format("Download report from {0:MMMMM dd, yyyy} to {1:MMMMM dd, yyyy}", StartDate, EndDate);
            }
        }

        #region Event Handlers

        private void DateButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var stackPanel = button.Content as StackPanel;
            // Relies on the button's content being a StackPanel whose second child is the
            // DatePicker.
            var datePicker = stackPanel.Children[1] as DatePicker;

            datePicker.IsDropDownOpen = true;
        }

        private async void ReportTypeButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the numeric ReportType value as text.
            await DownloadReport((ReportType)int.Parse((sender as Button).Tag as string));
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tag "0" marks the start picker, and only a start change moves the end picker's
            // limits.
            if ((sender as DatePicker).Tag as string == "0")
            {
                // The blackouts are cleared before the end date may be moved, because WPF's
                // Calendar throws when a selected date falls inside a blackout range.
                endPickDate.BlackoutDates.Clear();
                // Detached while the end picker is adjusted, so that change does not re-enter this
                // handler.
                endPickDate.SelectedDateChanged -= DatePicker_SelectedDateChanged;

                // If the start was moved past the end, the end moves to the start.
                if (StartDate > EndDate)
                {
                    endPickDate.SelectedDate = StartDate;
                }

                // Blocks every day before the start on the end picker.
                endPickDate.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, StartDate.AddDays(-1)));
                endPickDate.SelectedDateChanged += DatePicker_SelectedDateChanged;
            }

            // Runs for both pickers, so the button text follows either date.
            DownloadTitle = GetDownloadButtonTitle();
        }

        private void DeliveryButton_Click(object sender, RoutedEventArgs e)
        {
            string deliveryMethod = (sender as Button).Tag as string;

            // Offers the last address a report was sent to. Otherwise it asks for an address on
            // UserInputPage, whose Return event calls SendEmail.
            if (deliveryMethod == "email")
            {
                if (string.IsNullOrEmpty(App.Initializer.LastEmailEntered) == false)
                {
                    MessageBoxResult sendLastResult = MessageBox.Show(string.Format("Do you want to send the report to the last address used ? ({0}) ", App.Initializer.LastEmailEntered), "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (sendLastResult == MessageBoxResult.Yes)
                    {
                        SendEmail(this, new ReturnEventArgs<string> { Result = App.Initializer.LastEmailEntered });
                        return;
                    }
                }

                UserInputPage inputPage = new UserInputPage("Enter Email Address", 255, false, false, false);
                inputPage.Return += SendEmail;

                NavigationService.Navigate(inputPage);
                return;
            }

            if (deliveryMethod == "text")
            {
                return;
            }

            if (deliveryMethod == "print")
            {
                // Nothing is printed unless the dialog returns true.
                PrintDialog printDialog = new PrintDialog();

                bool? isPrinted = printDialog.ShowDialog();
                if (isPrinted != true)
                {
                    return;
                }

                // Each page takes the printer's printable area, with 40 units of padding.
                FlowDocument document = new FlowDocument()
                {
                    PageHeight = printDialog.PrintableAreaHeight,
                    PageWidth = printDialog.PrintableAreaWidth,
                    PagePadding = new Thickness(40),
                };

                // Each report line becomes its own zero-margin paragraph, so the lines print
                // without paragraph spacing.
                string[] texts = SalesReport.Split('\n');
                foreach (string text in texts)
                {
                    Paragraph p = new Paragraph() { Margin = new Thickness(0) };
                    p.Inlines.Add(new Run(text));

                    document.Blocks.Add(p);
                }

                // PrintDocument takes the paginator that the FlowDocument supplies through
                // IDocumentPaginatorSource.
                IDocumentPaginatorSource idpSource = document;
                printDialog.PrintDocument(idpSource.DocumentPaginator, "Sales Report");
            }
        }

        /// <summary>
        /// Called directly with the remembered address, and also as the Return handler of
        /// UserInputPage.
        /// </summary>
        private async void SendEmail(object origin, ReturnEventArgs<string> result)
        {
            EmailService emailService = new EmailService();
            await emailService.Send(result.Result, "Sales Report", SalesReport);

            if (emailService.SuccessfullySent == false)
            {
                MessageBox.Show("There was an error sending your email.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show("Your sales report was successfully sent !", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            // Only an address that successfully received the report is remembered for the next
            // prompt.
            App.Initializer.LastEmailEntered = result.Result;
        }

        #endregion
    }
}
