/*
 * Offers a live product search driven by a typed search term. Every change to the term, from
 * on-screen key commands or the app-wide keyboard hook, re-queries the database and replaces
 * SearchDetails, which the view follows through change notification. Choosing a result opens
 * either the SunPass flow or the purchase details page for that product. The keyboard hook is
 * attached on Loaded and detached as soon as navigation away begins, so keys only reach this page
 * while it is shown.
 */
using System;
using PrepaidMini.Model.Database;
using PrepaidMini.Model.Prepaid;
using PrepaidMini.Utilities;
using PrepaidMini.Pages.Sunpass;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini.Pages.Prepaid
{
    /// <summary>
    /// Interaction logic for SearchProductPage.xaml
    /// </summary>
    public partial class SearchProductPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts empty rather than null, so appending and the Length check work and the first
        /// query runs with an empty term.
        /// </summary>
        private string searchTerm = "";

        public string SearchTerm
        {
            get { return searchTerm; }
            set
            {
                searchTerm = value;
                OnPropertyChanged(nameof(SearchTerm));
            }
        }

        private IList<SearchItem> searchDetails;

        public IList<SearchItem> SearchDetails
        {
            get { return searchDetails; }
            set
            {
                searchDetails = value;
                OnPropertyChanged(nameof(SearchDetails));
            }
        }

        /// <summary>
        /// Gets the add character command.
        /// </summary>
        /// <value>
        /// The add character command.
        /// </value>
        public ICommand AddCharCommand { get; protected set; }

        /// <summary>
        /// Gets the delete character command.
        /// </summary>
        /// <value>
        /// The delete character command.
        /// </value>
        public ICommand DeleteCharCommand { get; protected set; }

        public Visibility IsSearchVisible { get; set; } = Visibility.Hidden;

        public SearchProductPage()
        {
            InitializeComponent();
            InitializeKeyboardCommands();
            // The first list is the database's result for the empty term, loaded before
            // DataContext is set so the first binding already sees it.
            SearchDetails = App.Initializer.Database.GetSearchItems(SearchType.Products, SearchTerm);
            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        private void InitializeKeyboardCommands()
        {
            // Each key appends its raw value and re-runs the search: typing "A" then "T" queries
            // with "A" and then with "AT".
            AddCharCommand = new Command<string>(
                (value) =>
                {
                    App.Initializer.TimeoutTimer.Reset();
                    SearchTerm += value;
                    SearchDetails = App.Initializer.Database.GetSearchItems(SearchType.Products, SearchTerm);
                }

            );

            DeleteCharCommand = new Command<string>(
                (value) =>
                {
                    App.Initializer.TimeoutTimer.Reset();
                    // With an empty term nothing happens, not even a re-query, whether the value
                    // is CLR or a single delete.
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
                        // The search is re-run only when the term actually changed.
                        SearchDetails = App.Initializer.Database.GetSearchItems(SearchType.Products, SearchTerm);
                    }
                }
            );
        }

        private void ProductButton_Click(object sender, RoutedEventArgs e)
        {
            // Each result button's Tag holds a SearchItem whose Item is used as a Product; SunPass
            // products go to their own selection page instead of purchase details.
            Product product = ((sender as Button).Tag as SearchItem).Item as Product;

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
            // Control characters are ignored; DEL deletes one character, and any other key is
            // uppercased and appended, so typing on the physical keyboard builds an uppercase
            // term.
            if (!string.IsNullOrEmpty(key) && Char.IsControl(key[0]))
            {
                return;
            }
            if (key == "DEL")
            {
                DeleteCharCommand.Execute(key.ToUpper());
            }
            else
            {
                AddCharCommand.Execute(key.ToUpper());
            }
        }

    }
}
