/*
 * Collects the extra text fields a biller requires before a bill-payment order can be placed, one
 * field at a time, and writes them into the order request. The constructor builds the field list
 * from the biller's flags, and keys from the application keyboard hook append to or delete from
 * the field at ActiveField. The Next button checks the active field. It then either moves
 * ActiveField on or, on the last field, copies every value into the order request by type and
 * navigates to PlaceOrderPage. If the biller requires no fields, Page_Loaded skips straight to
 * PlaceOrderPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using PrepaidMini.Extensions;

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for ExtraDetailsPage.xaml
    /// </summary>
    public partial class ExtraDetailsPage : Page, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        public ExtraDetailsPage(ModelServer.BPBillerDetail biller, ModelServer.AddOrderRequest orderRequest)
        {
            // biller and orderRequest are stored before InitializeExtraDetails runs, because
            // building the field list reads both of them.
            this.biller = biller;
            this.orderRequest = orderRequest;
            InitializeComponent();
            InitializeKeyboardCommands();
            InitializeExtraDetails();

            this.DataContext = this;

            App.Initializer.TimeoutTimer.Reset();
        }
        #endregion

        #region Initialize

        /// <summary>
        /// Rebuilds the field list from scratch in a fixed order: sender name, name on bill,
        /// AddInfo1, AddInfo2, then alternate lookup, so index 0 is always the first required
        /// field. Sender name is added only when the order amount reaches the biller's threshold;
        /// with a threshold of 500, an amount of 499 leaves it out. The two name fields get no
        /// MinLength or MaxLength here.
        /// </summary>
        private void InitializeExtraDetails()
        {
            this.details.Clear();
            if (biller.SenderNameRequired && orderRequest.Amount >= biller.SenderNameAmountRequired)
            {
                this.details.Add(new Model.BillPayment.ExtraDetail()
                {
                    Label = "Sender Name",
                    Type = Model.BillPayment.ExtraDetailType.SenderName
                });
            }

            if (biller.CustomerNameRequired)
            {
                this.details.Add(new Model.BillPayment.ExtraDetail()
                {
                    Label = "Name on Bill",
                    Type = Model.BillPayment.ExtraDetailType.CustomerName
                });
            }

            if (biller.AddInfoLabel1Required)
            {
                this.details.Add(new Model.BillPayment.ExtraDetail()
                {
                    Label = biller.AddInfoLabel1,
                    Type = Model.BillPayment.ExtraDetailType.AddInfo1,
                    MinLength = biller.AddInfoLabel1MinLength.ParseInteger(),
                    MaxLength = biller.AddInfoLabel1MaxLength.ParseInteger()
                });
            }

            if (biller.AddInfoLabel2Required)
            {
                this.details.Add(new Model.BillPayment.ExtraDetail()
                {
                    Label = biller.AddInfoLabel2,
                    Type = Model.BillPayment.ExtraDetailType.AddInfo2,
                    MinLength = biller.AddInfoLabel2MinLength.ParseInteger(),
                    MaxLength = biller.AddInfoLabel2MaxLength.ParseInteger()
                });
            }

            if (biller.AltLookUpRequired)
            {
                this.details.Add(new Model.BillPayment.ExtraDetail()
                {
                    Label = biller.AltLookUpLabel,
                    Type = Model.BillPayment.ExtraDetailType.AltLookup,
                    MinLength = biller.AltLookUpMinLength.ParseInteger(),
                    MaxLength = biller.AltLookUpMaxLength.ParseInteger()
                });
            }
            // Details is raised by name because the list is changed in place rather than replaced
            // through the setter.
            OnPropertyChanged(nameof(this.Details));
        }

        private void InitializeKeyboardCommands()
        {
            // Appends the typed text to the active field. ActiveField must index an existing
            // entry, and the keyboard hook is only attached when the list is not empty.
            AddCharCommand = new Utilities.Command<string>((value) =>
            {
                App.Initializer.TimeoutTimer.Reset();
                this.details[this.ActiveField].Data += value;
                this.OnPropertyChanged(nameof(this.Details));
            });
            DeleteCharCommand = new Utilities.Command<string>((value) =>
            {
                App.Initializer.TimeoutTimer.Reset();
                // CLR empties the field and any other value removes one trailing character. A null
                // Data stays null, and Math.Max keeps an empty string from giving a negative
                // length.
                if (value == "CLR")
                {
                    this.details[this.ActiveField].Data = "";
                }
                else
                {
                    this.details[this.ActiveField].Data = this.details[this.ActiveField].Data?.Substring(0, Math.Max(0, this.details[this.ActiveField].Data.Length - 1));
                }
                this.OnPropertyChanged(nameof(this.Details));
            });
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Backing list for Details; ActiveField is an index into it.
        /// </summary>
        List<Model.BillPayment.ExtraDetail> details = new List<Model.BillPayment.ExtraDetail>();

        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        public List<Model.BillPayment.ExtraDetail> Details
        {
            get => details;
            set
            {
                details = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Index of the field being edited. The Next button moves it forward and the Clear button
        /// resets it to 0.
        /// </summary>
        public int ActiveField
        {
            get => activeField;
            set
            {
                activeField = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region OnPropertyChanged
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Events

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing goes back to the first field and rebuilds the list, which discards
            // everything typed so far.
            this.ActiveField = 0;
            this.InitializeExtraDetails();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: not empty, then length range, then two-word names. The
            // first failure shows a message and keeps the same field active.
            var currentLength = this.details[this.ActiveField].Data?.Length ?? 0;
            if (currentLength == 0)
            {
                MessageBox.Show("This field cannot be empty.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Limits apply only when at least one of them is non-zero. If they arrive reversed
            // they are swapped in place; Min 10 and Max 4 become Min 4 and Max 10, and a
            // 6-character entry then passes.
            if ((this.details[this.ActiveField].MaxLength != 0 || this.details[this.ActiveField].MinLength != 0))
            {
                if (this.details[this.ActiveField].MaxLength < this.details[this.ActiveField].MinLength)
                {
                    var tempMin = this.details[this.ActiveField].MinLength;
                    this.details[this.ActiveField].MinLength = this.details[this.ActiveField].MaxLength;
                    this.details[this.ActiveField].MaxLength = tempMin;
                }

                if (currentLength > this.details[this.ActiveField].MaxLength || currentLength < this.details[this.ActiveField].MinLength)
                {
                    MessageBox.Show(string.Format("The length of this field must be between {0} and {1} characters.", this.details[this.ActiveField].MinLength, this.details[this.ActiveField].MaxLength),
                        "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            // Data is not null here because empty input already returned above. Runs of spaces are
            // dropped before counting, so "JOHN  SMITH" counts as two words and "JOHN" fails.
            if ((this.details[this.ActiveField].Type == Model.BillPayment.ExtraDetailType.SenderName || this.details[this.ActiveField].Type == Model.BillPayment.ExtraDetailType.CustomerName) &&
                this.details[this.ActiveField].Data.Trim().Split(' ').Where(x => !string.IsNullOrEmpty(x)).ToArray().Count() < 2)
            {
                MessageBox.Show("You need to write the First and Last Name in this field.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // On the last field every value is looked up by type, so a type the biller did not
            // require leaves null in the request.
            if (this.ActiveField == this.details.Count - 1)
            {
                orderRequest.AddInfo1 = this.details.FirstOrDefault(x => x.Type == Model.BillPayment.ExtraDetailType.AddInfo1)?.Data;
                orderRequest.AddInfo2 = this.details.FirstOrDefault(x => x.Type == Model.BillPayment.ExtraDetailType.AddInfo2)?.Data;
                orderRequest.AltAccountNumber = this.details.FirstOrDefault(x => x.Type == Model.BillPayment.ExtraDetailType.AltLookup)?.Data;
                orderRequest.CustomerName = this.details.FirstOrDefault(x => x.Type == Model.BillPayment.ExtraDetailType.CustomerName)?.Data;
                orderRequest.SenderName = this.details.FirstOrDefault(x => x.Type == Model.BillPayment.ExtraDetailType.SenderName)?.Data;

                // Names are shortened only after all fields are collected, so the checks above saw
                // the raw text.
                orderRequest.CustomerName = this.AdjustNames(orderRequest.CustomerName);
                orderRequest.SenderName = this.AdjustNames(orderRequest.SenderName);

                this.NavigationService.Navigate(new PlaceOrderPage(biller, orderRequest));
            }
            else
            {
                ActiveField++;
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Collapses spacing and shortens names. Two words are kept, and three words keep the first
        /// and last, so " JOHN  A SMITH " becomes "JOHN SMITH". Any other count is rejoined with
        /// single spaces, and null or empty input is returned unchanged.
        /// </summary>
        private string AdjustNames(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            var names = name.Trim().Split(' ').Where(x => !string.IsNullOrEmpty(x)).ToArray();
            if (names.Count() == 2) return string.Format("{0} {1}", names[0], names[1]);
            else if (names.Count() == 3) return string.Format("{0} {1}", names[0], names[2]);
            return string.Join(" ", names);
        }
        #endregion

        #region KeyboardListener

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // With no required fields the page forwards straight to PlaceOrderPage and never
            // attaches the keyboard hook.
            if (this.details.Count == 0)
            {
                this.NavigationService.Navigate(new PlaceOrderPage(biller, orderRequest));
                return;
            }
            // Both handlers stay attached only while the page is shown;
            // NavigationService_Navigating detaches them on the next navigation away.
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
            // Empty keys and control characters are ignored. Only DEL deletes; every other key is
            // upper-cased and appended, so all entries are in capitals.
            if (string.IsNullOrEmpty(key) || char.IsControl(key[0])) return;
            if (key == "DEL")
                DeleteCharCommand.Execute(key.ToUpper());
            else
                AddCharCommand.Execute(key.ToUpper());
        }
        #endregion

        #region Private Vars

        private readonly ModelServer.BPBillerDetail biller;
        private readonly ModelServer.AddOrderRequest orderRequest;
        private int activeField = 0;
        #endregion
    }
}
