/*
 * Shows and toggles the application-wide demo mode flag, and creates a fresh demo report generator
 * from the database each time demo mode is turned on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PrepaidMini.Pages.Settings
{
    /// <summary>
    /// Interaction logic for CustomizationPage.xaml
    /// </summary>
    public partial class CustomizationPage : Page
    {
        public CustomizationPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded ( object sender, RoutedEventArgs e )
        {
            // Syncs the toggle with the current flag each time the page loads.
            demoButton.IsChecked = App.Initializer.IsInDemoMode;
        }

        private void DemoButton_Click ( object sender, RoutedEventArgs e )
        {
            // An indeterminate (null) check state counts as off.
            App.Initializer.IsInDemoMode = ( sender as ToggleButton ).IsChecked ?? false;

            if ( App.Initializer.IsInDemoMode )
            {
                App.Initializer.DemoModeReport = new Model.Demo.DemoReport( App.Initializer.Database );
            }
        }
    }
}
