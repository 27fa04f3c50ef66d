/*
 * Builds the bill-payment category grid from the database categories and pairs each category's
 * short name with an image path. Before the XAML loads, Initialize checks which JPEG images are
 * compiled into the assembly and falls back to a placeholder image when one is absent. It then
 * pads the list with empty entries up to BillPaymentConstant.NumberOfCategories. Pressing a
 * category passes its short name to SelectBillerPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

using PrepaidMini.ModelServer;

namespace PrepaidMini.Pages.BillPayment
{
    /// <summary>
    /// Interaction logic for CategoriesPage.xaml
    /// </summary>
    public partial class CategoriesPage : Page, INotifyPropertyChanged
    {
        #region Data Structures

        // Define the event handler
        public event PropertyChangedEventHandler PropertyChanged;

        // Invoke the event handler when the PropertyChanged state for a particular field is invoked
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each entry is (image path, category short name); padding entries are ("", "").
        /// </summary>
        public List<Tuple<string, string>> Details { get; set; }

        #endregion

        #region Constructors

        public CategoriesPage()
        {
            // Details is filled before InitializeComponent and before DataContext is set, so the
            // grid binds to a list that is already complete.
            Initialize();
            InitializeComponent();

            DataContext = this;
            App.Initializer.TimeoutTimer.Reset();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            var categories = App.Initializer.Database.GetBPCategories();

            var resourcesAvailable = GetResourceNames();

            // The lookup is case-insensitive because both sides are upper-cased; for example,
            // ShortName "Gas" checks "BP_GAS.JPG" and, if found, uses "/Resources/Bill
            // Payment/BP_Gas.jpg".
            Details = categories.Select(x => { return resourcesAvailable.Contains($"BP_{x.ShortName}.jpg".ToUpper()) ? new Tuple<string, string>($"/Resources/Bill Payment/BP_{x.ShortName}.jpg", x.ShortName) : new Tuple<string, string>(@"/Resources/Bill Payment/BP_MISSING.jpg", x.ShortName); }).ToList();

            // Pads with empty entries so every slot in the layout has a value, even when there are
            // fewer categories than slots.
            while (Details.Count < BillPaymentConstant.NumberOfCategories)
            {
                Details.Add(new Tuple<string, string>("", ""));
            }
        }

        private string[] GetResourceNames()
        {
            // gets all bill payment images
            var assembly = Assembly.GetExecutingAssembly();
            // WPF compiles XAML-referenced resources such as images into the
            // "<assembly>.g.resources" manifest resource, so its keys list every bundled image.
            var resourcesName = assembly.GetName().Name + ".g.resources";
            string[] result;
            using (var stream = assembly.GetManifestResourceStream(resourcesName))
            using (var reader = new System.Resources.ResourceReader(stream))
            {
                // Only the upper-cased file name is kept, so folder paths inside the keys do not
                // affect the match.
                result = reader.Cast<System.Collections.DictionaryEntry>().Select(entry => Path.GetFileName(((string)entry.Key).ToUpper())).ToArray();
            }
            return result;
        }

        #endregion

        #region Event Handlers

        private void CategoryButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the category short name assigned from Details.
            NavigationService.Navigate(new SelectBillerPage((sender as Button).Tag as string));
        }

        #endregion
    }
}
