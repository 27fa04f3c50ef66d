/*
 * Searches products by typed text. Each key added or deleted changes SearchTerm and re-queries the
 * database for product SearchItems, which replace SearchDetails and refresh the bound results.
 * On-screen keys and the app-wide KeyboardHook use the same two commands. Choosing a result opens
 * the SunPass flow or the purchase page for that product.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.Pages.Sunpass;
using PrepaidMini.Utilities;

namespace PrepaidMini.Pages.Prepaid
{
    public partial class SearchProductPage : Page, INotifyPropertyChanged
    {
        private IList<SearchItem> searchDetails;

        /// <summary>
        /// Starts empty so appending and Length work, and the first query lists products for an
        /// empty term.
        /// </summary>
        private string searchTerm = "";

        public SearchProductPage()
        {
            InitializeComponent();
            InitializeKeyboardCommands();

            SearchDetails = App.Initializer.Database.GetSearchItems(SearchType.Products, SearchTerm);
            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string SearchTerm
        {
            get => searchTerm;

            set
            {
                searchTerm = value;
                OnPropertyChanged(nameof(SearchTerm));
            }
        }

        public IList<SearchItem> SearchDetails
        {
            get => searchDetails;

            set
            {
                searchDetails = value;
                OnPropertyChanged(nameof(SearchDetails));
            }
        }

        public ICommand AddCharCommand { get; protected set; }

        public ICommand DeleteCharCommand { get; protected set; }

        public Visibility IsSearchVisible { get; set; } = Visibility.Hidden;

        private void InitializeKeyboardCommands()
        {
            AddCharCommand = new Command<string>(value =>
            {
                // Each keystroke restarts the shared timeout and runs a fresh database query.
                App.Initializer.TimeoutTimer.Reset();

                SearchTerm += value;
                SearchDetails = App.Initializer.Database.GetSearchItems(SearchType.Products, SearchTerm);
            });

            DeleteCharCommand = new Command<string>(value =>
            {
                App.Initializer.TimeoutTimer.Reset();

                // On an empty term nothing changes and no query runs. CLR empties the term; any
                // other value removes one character.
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

                    SearchDetails = App.Initializer.Database.GetSearchItems(SearchType.Products, SearchTerm);
                }
            });
        }

        private void ProductButton_Click(object sender, RoutedEventArgs e)
        {
            // Each result button carries its SearchItem in Tag, whose Item is the product.
            SearchItem item = (sender as Button).Tag as SearchItem;
            var product = item.Item as Model.Database.Product;

            // SunPass products go to their own selection page; all others go to
            // PurchaseDetailsPage.
            if (product.Type == ProductType.SunPass)
            {
                NavigationService.Navigate(new SelectSunpassPage());
            }
            else
            {
                NavigationService.Navigate(new PurchaseDetailsPage(product));
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached on the first navigation away, so the global key hook stops feeding this
            // page.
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
            // Control characters are dropped; the DEL key name is not one, since it starts with
            // 'D'.
            if (!string.IsNullOrEmpty(key) && char.IsControl(key[0]))
            {
                return;
            }

            // Unlike the purchase pages there is no digit filter, so letters search too. Keys are
            // upper-cased before they reach the term.
            ICommand command = key == "DEL" ? DeleteCharCommand : AddCharCommand;
            command.Execute(key.ToUpper());
        }
    }
}
