/*
 * Builds the bill-payment category grid: each category from the database is paired with an
 * embedded image path, or with BP_MISSING.jpg when no matching image exists. The list is then
 * padded with empty pairs up to BillPaymentConstant.NumberOfCategories. Clicking a tile sends the
 * category's short name, read from the button's Tag, to SelectBillerPage.
 */
using PrepaidMini.ModelServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for CategoriesPage.xaml
    /// </summary>
    public partial class CategoriesPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CategoriesPage"/> class.
        /// </summary>
        public CategoriesPage()
        {
            // Details is built before the DataContext is set, because the property raises no
            // change notification.
            Initialize();
            InitializeComponent();
            DataContext = this;

            // Reset the timeout timer.
            App.Initializer.TimeoutTimer.Reset();
        }

        #region Properties Section

        #region Notify Changes
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([global::System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Item1 is the image path and Item2 is the category short name; padding entries hold empty
        /// strings in both.
        /// </summary>
        public List<Tuple<string, string>> Details { get; set; }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            var categories = App.Initializer.Database.GetBPCategories();
            var resourcesAvailable = GetResourceNames();

            // The name test is case-insensitive because both the candidate and the resource names
            // are uppercased, and it compares file names only.
            Details = categories.Select(x => resourcesAvailable.Contains($"BP_{x.ShortName}.jpg".ToUpper()) ? new Tuple<string, string>($"/Resources/Bill Payment/BP_{x.ShortName}.jpg", x.ShortName) : new Tuple<string, string>($"/Resources/Bill Payment/BP_MISSING.jpg", x.ShortName)).ToList();

            // Fill it up so it always contains the full number of categories
            while (Details.Count < BillPaymentConstant.NumberOfCategories) Details.Add(new Tuple<string, string>("", ""));
        }

        /// <summary>
        /// Gets the resource names.
        /// </summary>
        /// <returns>System.String[].</returns>
        private string[] GetResourceNames()
        {
            var asm = Assembly.GetExecutingAssembly();
            // WPF compiles XAML and Resource items into the "<assembly>.g.resources" stream, keyed
            // by relative path.
            var resourceName = asm.GetName().Name + ".g.resources";

            using (var stream = asm.GetManifestResourceStream(resourceName))
            using (var reader = new ResourceReader(stream))
            {
                // Folder parts are stripped, so a file with the matching name anywhere in the
                // resources counts as present.
                return (from entry in reader.Cast<DictionaryEntry>()
                        select Path.GetFileName((entry.Key as string).ToUpper())).ToArray();
            }
        }
        #endregion

        #region Control Events
        private void CategoryButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the short name; a padding tile would pass an empty string.
            var category = (sender as Button).Tag as string;

            NavigationService.Navigate(new SelectBillerPage(category));
        }
        #endregion
    }
}
