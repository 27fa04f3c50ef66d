/*
 * Shows and changes two switches: demo mode on App.Initializer and the ReleaseOrdersByItSelf
 * application setting. Page_Loaded copies the current values into the toggle buttons, and each
 * click handler writes its button's state back.
 */
using PrepaidMini.Model.Demo;
using PrepaidMini.Properties;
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

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            demoButton.IsChecked = App.Initializer.IsInDemoMode;
            releaseOrdersBtn.IsChecked = Properties.Settings.Default.ReleaseOrdersByItSelf;
        }

        private void DemoButton_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked, as in a toggle's indeterminate state, counts as off.
            App.Initializer.IsInDemoMode = (sender as ToggleButton).IsChecked ?? false;

            if (App.Initializer.IsInDemoMode)
            {
                // Each time demo mode is turned on, a new DemoReport is built from the database,
                // replacing any earlier one.
                App.Initializer.DemoModeReport = new DemoReport(App.Initializer.Database);
            }
        }

        private void ReleaseOrder_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ReleaseOrdersByItSelf = (sender as ToggleButton).IsChecked ?? false;
        }
    }
}
