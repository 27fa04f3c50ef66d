/*
 * Removes the keyboard gestures from the shared browse back and forward commands, so keys cannot
 * move through the page journal.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini
{
    public partial class MainWindow : NavigationWindow
    {
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear(); 
        }
	}
}
