using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PrepaidMini.Pages
{
    /// <summary>
    /// Interaction logic for TicketPage.xaml
    /// </summary>
    public partial class TicketPage : Page, INotifyPropertyChanged
    {
        private string ticketContent = "";
        public TicketPage(string ticketContent)
        {
            // The field is set before InitializeComponent so the ticket text is already there when
            // the bindings first read it.
            this.ticketContent = ticketContent;

            InitializeComponent();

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

        /// <summary>
        /// Gets or sets the content of the ticket.
        /// </summary>
        /// <value>The content of the ticket.</value>
        public string TicketContent
        {
            get
            {
                return ticketContent;
            }
            set
            {
                ticketContent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is toolbar active.
        /// </summary>
        /// <value><c>true</c> if this instance is toolbar active; otherwise, <c>false</c>.</value>
        public Visibility IsToolbarActive { get; set; } = Visibility.Hidden;
        #endregion

        #region Button Events

        /// <summary>
        /// Handles the Click event of the SendEmailButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SendEmailButton_Click(object sender, RoutedEventArgs e)
        {
            var page = new UserInputPage("Enter Email Address", 255, true, false, false) { Keyboard = KeyboardType.FullKeyboard };
            // The handler is async void, so the input page's Return event does not wait for the
            // send to finish. It reads the field when it runs, so any later TicketContent change
            // is what gets sent.
            page.Return += async (origin, result) =>
            {
                await SendEmail(result.Result, ticketContent);
            };
            NavigationService.Navigate(page);
        }

        /// <summary>
        /// Handles the Click event of the SendTextButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void SendTextButton_Click(object sender, RoutedEventArgs e)
        {
            var page = new UserInputPage("Enter Phone Number", 11, true, false, false) { Keyboard = KeyboardType.NumericKeyboard };
            page.Return += async (origin, result) =>
            {
                await SendTextMessage(result.Result, ticketContent);
            };
            NavigationService.Navigate(page);
        }

        /// <summary>
        /// Handles the Click event of the ContinueButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Pops every journal entry so the customer ends on the first page. The null check
            // stops the loop once this page is no longer hosted.
            while (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Handles the Click event of the PrintButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            // ShowDialog returns bool?, so a cancel (false) or null result prints nothing.
            if (printDialog.ShowDialog() == true)
            {
                FlowDocument doc = new FlowDocument();

                // Sizing the document to the printable area makes it paginate to the selected
                // printer's page instead of the FlowDocument default size.
                doc.PageHeight = printDialog.PrintableAreaHeight;
                doc.PageWidth = printDialog.PrintableAreaWidth;
                doc.PagePadding = new Thickness(40);

                // Break the lines and add the proper justification
                string[] lines = ticketContent.Split('\n');
                // Each line becomes its own paragraph, so line breaks in the ticket are kept on
                // paper. Splitting on '\n' alone leaves any '\r' at the end of each run.
                foreach (var line in lines)
                {
                    Paragraph para = new Paragraph();
                    // Paragraph has a default margin, which would put blank space between the
                    // ticket lines.
                    para.Margin = new Thickness(0);
                    para.Inlines.Add(new Run(line));
                    doc.Blocks.Add(para);
                }

                // Create IDocumentPaginatorSource from FlowDocument and print the document
                IDocumentPaginatorSource idpSource = doc;

                // This name is the job title shown in the print queue. It is not printed on the
                // ticket.
                printDialog.PrintDocument(idpSource.DocumentPaginator, "Sales Report");
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sends the email.
        /// </summary>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="emailToSend">The email to send.</param>
        /// <returns>Task.</returns>
        private async Task SendEmail(string emailAddress, string emailToSend)
        {
            // A new sender is created per send, so SuccessfullySent and ErrorMessage describe only
            // this attempt.
            var emailSender = new EmailService();
            await emailSender.Send(emailAddress, "Your purchase receipt", emailToSend);

            // Failure is read from the sender's flag after the await rather than caught as an
            // exception here.
            if (!emailSender.SuccessfullySent)
            {
                MessageBox.Show("There was an error sending your email.\n\n" + $"ERROR: {emailSender.ErrorMessage}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends the text message.
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        /// <param name="messageToSend">The message to send.</param>
        /// <returns>Task.</returns>
        private async Task SendTextMessage(string phoneNumber, string messageToSend)
        {
            // A new sender is created per send, so its SuccessfullySent and ErrorMessage flags
            // belong to this message only.
            var smsSender = new SmsSender();
            await smsSender.Send(phoneNumber, messageToSend);

            if (!smsSender.SuccessfullySent)
            {
                MessageBox.Show("There was an error sending your message\n\n" + $"ERROR: {smsSender.ErrorMessage}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
