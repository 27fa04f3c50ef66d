using PrepaidMini.Model.Database;
using PrepaidMini.ModelServer;
using PrepaidMini.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for SelectBillerPage.xaml
    /// </summary>
    public partial class SelectBillerPage : Page, INotifyPropertyChanged
    {
        #region Properties

        // Property Changed
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        // Controls how the search box is visible
        public Visibility IsSearchVisible { get; set; }

        // Billers
        readonly IEnumerable<BPBillerDetail> billers;
        /// <summary>
        /// Each biller is paired with the first letter of its LongName, so LongName must be
        /// non-empty. The query is deferred and is evaluated whenever Billers is enumerated.
        /// </summary>
        public IEnumerable<Tuple<String, BPBillerDetail>> Billers { get; set; }
       
        // Commands for the Keyboard
        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        // Handles Search term
        string searchTerm = "";
        /// <summary>
        /// SearchTerm holds the typed filter and is shown in the search TextBlock.
        /// </summary>
        public string SearchTerm { get { return searchTerm; } set { searchTerm = value; OnPropertyChanged("SearchTerm"); } }

        #endregion

        #region Constructor

        // Creates a new instance of the page
        public SelectBillerPage(String category)
        {
            // Get the current Billers
            billers = App.Initializer.Database.GetBillersForCategory(category);

            // Initialize Components
            InitializeComponent();
            CreateKeyboardCommands();
            // An empty search matches every biller, since Contains("") is always true. Both sides
            // are upper-cased, so the match ignores case.
            UpdateBillers("");

            // Setup the Search Visibility & Data Context
            IsSearchVisible = String.IsNullOrEmpty(category) ? Visibility.Hidden : Visibility.Visible;
            this.DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        // Updates the current list of billers
        private void UpdateBillers(String search)
        {
            // Create the Items
            Billers = billers
                .OrderBy(biller => biller.LongName)
                .Where(biller => biller.LongName.ToUpper().Contains(search.ToUpper()))
                .Select(biller => new Tuple<String, BPBillerDetail>(biller.LongName.Substring(0, 1), biller));

            // Fire an event
            OnPropertyChanged("Billers");
        }

        // Initializes the Commands for Keyboard Interaction
        private void CreateKeyboardCommands()
        {
            // Set the Add Char Command
            AddCharCommand = new Command<String>(async value =>
            {
                App.Initializer.TimeoutTimer.Reset();
                SearchTerm = SearchTerm + value;
                // UpdateBillers only builds the deferred query, so the pool thread does no
                // filtering itself.
                await Task.Run(() => { UpdateBillers(SearchTerm); });
            });

            // Set the Delete Char Command
            DeleteCharCommand = new Command<String>(async value =>
            {
                App.Initializer.TimeoutTimer.Reset();
                // Delete on an empty term does nothing and triggers no refresh. "CLR" empties the
                // term; any other value drops the last character.
                if (SearchTerm.Length > 0)
                {
                    if (value == "CLR")
                    {
                        SearchTerm = "";
                    }
                    else
                    {
                        SearchTerm = SearchTerm.Substring(0, SearchTerm.Length - 1);
                    }
                    await Task.Run(() => { UpdateBillers(SearchTerm); });
                }
            });
        }

        // Selected a Biller
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only implement double click on the mouse
            var control = sender as ListView;
            // The ListView uses single selection, so exactly one item is expected here.
            if (control.SelectedItems.Count == 1)
            {
                // Check that the correct item is selected
                var items = control.SelectedItems;
                if (items.Count > 0)
                {
                    // Get the necessary info from the one that is selected
                    var biller = (items[0] as Tuple<string, BPBillerDetail>).Item2;

                    // Set up the Current Product
                    App.Initializer.CurrentProduct = new Product();
                    // Replaces any product left from an earlier selection with a fresh one.
                    App.Initializer.CurrentProduct.Name = biller.LongName;
                    App.Initializer.CurrentProduct.Fee = biller.Fee;
                    App.Initializer.CurrentProduct.FeeType = 22;
                    App.Initializer.CurrentProduct.ID = -7000;
                    App.Initializer.CurrentProduct.Type = ProductType.BillPayment;

                    // Load the payment options
                    biller.PaymentOptions = App.Initializer.Database.GetPaymentOptionsForBiller(biller.ID).ToList();

                    // Move to the optional details page
                    NavigationService.Navigate(new AccountPage(biller));
                }
            }
        }

        // Selected a Biller
        private void ListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Check that the correct item is selected
            var items = (sender as ListView).SelectedItems;
            // Selection changes on mouse down, so by this button-up event SelectedItems holds the
            // tapped biller.
            if (items != null)
            {
                // A tap on empty space leaves nothing selected and is ignored.
                if (items.Count > 0)
                {
                    // Get the necessary info from the one that is selected
                    var biller = (items[0] as Tuple<string, BPBillerDetail>).Item2;

                    // Set up the Current Product
                    App.Initializer.CurrentProduct = new Product();
                    // Built the same way as in ListView_MouseDoubleClick. Keep both in step.
                    App.Initializer.CurrentProduct.Name = biller.LongName;
                    App.Initializer.CurrentProduct.Fee = biller.Fee;
                    App.Initializer.CurrentProduct.FeeType = 22;
                    App.Initializer.CurrentProduct.ID = -7000;
                    App.Initializer.CurrentProduct.Type = ProductType.BillPayment;

                    // Load the payment options
                    biller.PaymentOptions = App.Initializer.Database.GetPaymentOptionsForBiller(biller.ID).ToList();

                    // Move to the optional details page
                    NavigationService.Navigate(new AccountPage(biller));
                }
            }
        }
        #endregion

        #region Private Methods

        // Page Loaded
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribe to Events
            NavigationService.Navigating += NavigationService_Navigating;
            // Both subscriptions last only while the page is current; NavigationService_Navigating
            // removes them.
            App.Initializer.KeyboardHook += Initializer_KeyboardHook;
        }

        // Navigating
        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Unsubscribe from events
            App.Initializer.KeyboardHook -= Initializer_KeyboardHook;
            NavigationService.Navigating -= NavigationService_Navigating;
        }

        // Keyboard Hook Event
        private void Initializer_KeyboardHook(object sender, string key)
        {
            // Fix the key press
            if (!String.IsNullOrEmpty(key) && Char.IsControl(key[0])) return;
            // "DEL" deletes, and every other key is appended upper-cased.
            var command = (key == "DEL") ? DeleteCharCommand : AddCharCommand;
            command.Execute(key.ToUpper());
        }

        #endregion
    }
}
