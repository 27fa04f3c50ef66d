using System.Windows.Controls;

namespace PrepaidMini.Controls
{
    /// <summary>
    /// Interaction logic for PurchaseDetailsControl.xaml
    /// </summary>
    public partial class PurchaseDetailsControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this class adds no logic.
        /// </summary>
        public PurchaseDetailsControl()
        {
            InitializeComponent();
        }
    }
}
