/*
 * Code-behind for the numeric keyboard; it only loads its XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace PrepaidMini.Controls.Keyboards
{
    /// <summary>
    /// Interaction logic for NumericKeyboardControl.xaml
    /// </summary>
    public partial class NumericKeyboardControl : UserControl
    {
        public NumericKeyboardControl()
        {
            InitializeComponent();
        }
    }
}
