/*
 * Shows a finished transaction's ticket text and lets the customer print it, email it, text it, or
 * return to the start. The email and text buttons open a UserInputPage. Sending happens in that
 * page's Return handler, which passes the entered address or number together with ticketContent to
 * EmailService or SmsSender. Printing lays out each line of the ticket as its own paragraph in a
 * FlowDocument sized to the chosen printer's printable area.
 */
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages
{
    /// <summary>
    /// Interaction logic for TicketPage.xaml
    /// </summary>
    public partial class TicketPage : Page, INotifyPropertyChanged
    {
        // Data structures for the View components
        #region Event Handlers

        // Define the event handler
        public event PropertyChangedEventHandler PropertyChanged;

        // Invoke the event handler when the PropertyChanged state for a particular field is invoked
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Data Structures
        public string TicketContent
        {
            get { return ticketContent; }
            set
            {
                ticketContent = value;
                OnPropertyChanged("TicketContent");
            }
        }

        /// <summary>
        /// The value is fixed at Hidden, and changes would not raise PropertyChanged.
        /// </summary>
        public Visibility IsToolbarActive { get; set; } = Visibility.Hidden;
        #endregion

        #region Instance Variables

        private string ticketContent = "";

        #endregion

        #region Constructors

        public TicketPage(string ticketContent)
        {
            // The backing field is set directly before the XAML loads; the binding reads it once
            // DataContext is assigned.
            this.ticketContent = ticketContent;
            InitializeComponent();

            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        #endregion

        #region Event Handlers

        private void SendEmailButton_Click(object sender, RoutedEventArgs e)
        {
            // Email addresses are capped at 255 characters and entered on the full keyboard.
            var destination = new UserInputPage("Enter Email Address", 255, true, false, false) { Keyboard = KeyboardType.FullKeyboard };
            destination.Return += async (origin, result) =>
            {
                // The send runs when the input page returns its result, and it uses the ticket
                // text captured by this page.
                await SendEmail(result.Result, ticketContent);
            };
            NavigationService.Navigate(destination);
        }

        private void SendTextButton_Click(object sender, RoutedEventArgs e)
        {
            // Phone numbers are capped at 11 characters and entered on the numeric keyboard.
            var destination = new UserInputPage("Enter Phone Number", 11, true, false, false) { Keyboard = KeyboardType.NumericKeyboard };
            destination.Return += async (origin, result) =>
            {
                await SendTextMessage(result.Result, ticketContent);
            };
            NavigationService.Navigate(destination);
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps back through the whole navigation journal to the first page, and stops if the
            // navigation service is gone.
            while (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            // A cancelled or closed dialog returns false or null, and both cases skip printing.
            if (printDialog.ShowDialog().GetValueOrDefault())
            {
                FlowDocument document = new FlowDocument();
                document.PageHeight = printDialog.PrintableAreaHeight;
                document.PageWidth = printDialog.PrintableAreaWidth;

                // Add some padding so our content isn't read off the edges of the page
                document.PagePadding = new Thickness(40);
                // Split our input text into lines we can then create each individual Run for
                foreach (string s in ticketContent.Split('\n'))
                {
                    Paragraph paragraph = new Paragraph();
                    // Zero paragraph margins keep the ticket lines single-spaced, as they appear
                    // on screen.
                    paragraph.Margin = new Thickness(0);
                    paragraph.Inlines.Add(new Run(s));
                    document.Blocks.Add(paragraph);
                }
                DocumentPaginator paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
                // "Sales Report" is the job name shown in the print queue.
                printDialog.PrintDocument(paginator, "Sales Report");
            }
        }

        // sends the receipt to the designated email address.
        private async Task SendEmail(string emailAddress, string emailToSend)
        {
            EmailService emailSender = new EmailService();
            await emailSender.Send(emailAddress, "Your purchase receipt", emailToSend);
            // SuccessfullySent and ErrorMessage are read after the awaited send finishes, and a
            // failure is reported to the customer.
            if (!emailSender.SuccessfullySent)
            {
                MessageBox.Show("There was an error sending your email.\n\n" +
                    $"ERROR: {emailSender.ErrorMessage}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // send the receipt via text.
        private async Task SendTextMessage(string phoneNumber, string messageToSend)
        {
            SmsSender smsSender = new SmsSender();
            await smsSender.Send(phoneNumber, messageToSend);
            // Failures are reported the same way as for email, using the sender's ErrorMessage.
            if (!smsSender.SuccessfullySent)
            {
                MessageBox.Show("There was an error sending your message\n\n" +
                    $"ERROR: {smsSender.ErrorMessage}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion
    }
}
