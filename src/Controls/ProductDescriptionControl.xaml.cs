/*
 * Shows a disclaimer dialog for the product held in App.Initializer.CurrentProduct and falls back
 * to a fixed generic notice when the product has none.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrepaidMini.Controls
{
    /// <summary>
    /// Interaction logic for ProductDescriptionControl.xaml
    /// </summary>
    public partial class ProductDescriptionControl : UserControl
    {
        public ProductDescriptionControl()
        {
            InitializeComponent();
        }

        private void DisclaimerButton_Click(object sender, RoutedEventArgs e)
        {
            // The built-in text is used when there is no current product or when its disclaimer is
            // null or empty.
            string disclaimerText = App.Initializer.CurrentProduct?.Disclaimer;
            if (string.IsNullOrEmpty(disclaimerText))
            {
                // The default notice has a paragraph on services and call rates, then a blank
                // line, then a support contact line.
                disclaimerText =
                    @"Ridgeline Prepaid Distribution Co. does not provide telecommunication services, it is a master wholesaler of long distance prepaid cards, and other prepaid products. The minutes displayed reflect the information provided by the telecommunications' carrier of the product and reflect minutes given in one call. The rates displayed are effective for calls originated from the 48 continental USA states; the calls made from AE, AK, HI, GU, PR, VI could be charge at a higher rate." +
                    "\n\n" +
                    "For more information please contact Customer Support of this product.";
            }

            // Modal dialog with only an OK button; the handler returns after the user dismisses
            // it.
            MessageBox.Show(disclaimerText, @"Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
