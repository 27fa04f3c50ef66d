/*
 * Lists the billers of one category and lets the user narrow them by typing a search term through
 * the application keyboard hook. Each key press edits SearchTerm and reruns UpdateBillers on a
 * worker task, which replaces the bound Billers query. When a listed biller is clicked or
 * double-clicked, it becomes the current product, its payment options are loaded and the page
 * navigates to AccountPage.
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

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for SelectBillerPage.xaml
    /// </summary>
    public partial class SelectBillerPage : Page, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        public SelectBillerPage(string category)
        {
            // Billers are read once here. Later searches filter this stored sequence rather than
            // asking the database again.
            this.billers = App.Initializer.Database.GetBillersForCategory(category);

            InitializeComponent();

            CreateKeyboardCommands();
            UpdateBillers("");
            // The search area is hidden when no category is given.
            IsSearchVisible = string.IsNullOrEmpty(category) ? Visibility.Hidden : Visibility.Visible;

            this.DataContext = this;

            App.Initializer.TimeoutTimer.Reset();
        }
        #endregion

        #region Init Parameters

        private readonly IEnumerable<ModelServer.BPBillerDetail> billers;
        #endregion

        #region Public Properties

        /// <summary>
        /// Starts empty, so the first UpdateBillers call shows every biller.
        /// </summary>
        string searchTerm = "";

        public Visibility IsSearchVisible { get; set; }
        public IEnumerable<Tuple<string, ModelServer.BPBillerDetail>> Billers { get; set; }

        public ICommand AddCharCommand { get; protected set; }
        public ICommand DeleteCharCommand { get; protected set; }

        public string SearchTerm
        {
            get => searchTerm;
            set
            {
                searchTerm = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Set the binded fields

        private void UpdateBillers(string search)
        {
            // Billers is a deferred query that is re-run whenever the view enumerates it. An empty
            // search matches every biller. Both sides are upper-cased, so the match ignores case.
            // Each biller is paired with the first letter of its LongName.
            Billers = billers.OrderBy(biller => biller.LongName).Where(biller => biller.LongName.ToUpper().Contains(search.ToUpper())).Select(biller => new Tuple<string, ModelServer.BPBillerDetail>(biller.LongName.Substring(0, 1), biller));
            OnPropertyChanged(nameof(this.Billers));
        }
        #endregion

        #region Buttons

        private void CreateKeyboardCommands()
        {
            // Each key appends to SearchTerm and then runs UpdateBillers through Task.Run. Because
            // Billers is a deferred query, that task only builds the query; the filtering happens
            // when the view enumerates it.
            this.AddCharCommand = new Utilities.Command<string>(async (value) =>
            {
                App.Initializer.TimeoutTimer.Reset();
                this.SearchTerm += value;
                await System.Threading.Tasks.Task.Run(() =>
                {
                    UpdateBillers(this.SearchTerm);
                });
            });
            this.DeleteCharCommand = new Utilities.Command<string>(async (value) =>
            {
                App.Initializer.TimeoutTimer.Reset();
                // With an empty term nothing changes and the list is not refreshed. CLR clears the
                // whole term, and any other value removes its last character.
                if (this.SearchTerm.Length > 0)
                {
                    if (value == "CLR")
                    {
                        this.SearchTerm = "";
                    }
                    else
                    {
                        this.SearchTerm = this.SearchTerm.Substring(0, this.SearchTerm.Length - 1);
                    }
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        UpdateBillers(this.SearchTerm);
                    });
                }
            });
        }
        #endregion

        #region Events

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only when exactly one item is selected. Each item is the tuple built in
            // UpdateBillers, so Item2 is the biller.
            if ((sender as ListView).SelectedItems.Count == 1)
            {
                var item = (sender as ListView).SelectedItems;
                if (item.Count > 0)
                {
                    var biller = (item[0] as Tuple<String, ModelServer.BPBillerDetail>).Item2;
                    // Sets the shared current product from the biller's name and fee before
                    // navigating; the constant fields are passed as they stand.
                    App.Initializer.CurrentProduct = new Model.Database.Product() { Name = biller.LongName, Fee = biller.Fee, FeeType = 22, ID = -7000, Type = ProductType.BillPayment };

                    // Payment options are loaded onto the biller here, so AccountPage receives
                    // them already filled in.
                    biller.PaymentOptions = App.Initializer.Database.GetPaymentOptionsForBiller(biller.ID).ToList();
                    NavigationService.Navigate(new AccountPage(biller));
                }
            }
        }
        /// <summary>
        /// Does the same as the double-click handler whenever the left button is released with an
        /// item selected, so a single click is enough to navigate.
        /// </summary>
        private void ListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as ListView).SelectedItems;
            if (item != null && item.Count > 0)
            {
                var biller = (item[0] as Tuple<String, ModelServer.BPBillerDetail>).Item2;
                App.Initializer.CurrentProduct = new Model.Database.Product() { Name = biller.LongName, Fee = biller.Fee, FeeType = 22, ID = -7000, Type = ProductType.BillPayment };

                biller.PaymentOptions = App.Initializer.Database.GetPaymentOptionsForBiller(biller.ID).ToList();
                NavigationService.Navigate(new AccountPage(biller));
            }
        }
        #endregion

        #region OnPropertyChanged
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region KeyboardListener

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The keyboard hook is attached on load and detached by NavigationService_Navigating
            // when the page is left.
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
            // Non-empty control-character keys are ignored. DEL deletes, and every other key is
            // upper-cased and appended to the search term.
            if (!string.IsNullOrEmpty(key) && char.IsControl(key[0])) return;
            if (key == "DEL")
                DeleteCharCommand.Execute(key.ToUpper());
            else
                AddCharCommand.Execute(key.ToUpper());
        }
        #endregion
    }
}
