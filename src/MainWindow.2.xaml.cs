/*
 * Makes the main navigation window ignore the built-in back and forward shortcuts.
 */
using PrepaidMini.Pages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace PrepaidMini
{
    public partial class MainWindow : NavigationWindow
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // These command gestures are static, so clearing them affects every window in the
            // process.
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
        }
    }
}
