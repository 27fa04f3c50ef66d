using System.Windows.Controls;

namespace PrepaidMini.Controls.Keyboards
{
    /// <summary>
    /// Interaction logic for FullKeyboardControl.xaml
    /// </summary>
    public partial class FullKeyboardControl : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this class adds no key handling.
        /// </summary>
        public FullKeyboardControl()
        {
            InitializeComponent();
        }
    }
}
