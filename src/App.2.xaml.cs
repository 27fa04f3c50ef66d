/*
 * Starts the application: reads command-line switches, starts an idle timer that walks the
 * navigation window back to its first page, then sets up the HockeyApp client, sends pending crash
 * reports and offers an update if one exists. The shared Initializer holds the state the timer
 * reads: the disable flag, the last-activity timer and the force-update flag.
 */
using Microsoft.HockeyApp;
using Newtonsoft.Json;
using PrepaidMini.Interfaces;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace PrepaidMini
{
    public partial class App : Application
    {
        public static string Name = "PrepaidMini";
        public static string ImagesFolder = "Images";
        public static string HockeyAppKey = "YOUR_HOCKEYAPP_APP_ID";

        /// <summary>
        /// Created once with App's static state, so every page and the timer share this same
        /// Initializer.
        /// </summary>
        public static Initializer Initializer { get; set; } = new Initializer();

        protected override async void OnStartup(StartupEventArgs e)
        {
            // Runs before base.OnStartup, so ForceUpdate is already set when the Startup event is
            // raised.
            ProcessCommandLine(e);
            base.OnStartup(e);
            ScheduleTimeoutTask();

            HockeyClient.Current.Configure(HockeyAppKey)
                .SetContactInfo("Sample Support", "support@contact.example");
            await HockeyClient.Current.SendCrashesAsync(false);
            var updateAvailable = await HockeyClient.Current.CheckForUpdatesAsync(false);
            // Only when an update exists and the user answers Yes does it open the download page
            // and close the main window.
            if (updateAvailable && MessageBox.Show("There is a new version available.\n\nDo you want to download it now ?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Process.Start($@"https://rink.hockeyapp.net/apps/{HockeyAppKey}");
                if (Application.Current.MainWindow != null) Application.Current.MainWindow.Close();
            }
        }

        private void ProcessCommandLine(StartupEventArgs e)
        {
            foreach (var line in e.Args)
            {
                // Matches the exact, case-sensitive switch; the first match sets ForceUpdate and
                // stops the scan.
                if (line == "/update")
                {
                    Initializer.ForceUpdate = true;
                    break;
                }
            }
        }

        void ScheduleTimeoutTask()
        {
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += (sender, e) =>
            {
                if (Initializer.DisableTimeoutTimer)
                    return;

                var navigationWindow = Current.MainWindow as NavigationWindow;

                if (navigationWindow.Content is Pages.HomePage)
                    return;

                if (navigationWindow.Content is Pages.Settings.ReportsPage)
                    return;

                if (navigationWindow.Content is Pages.Settings.CashiersPage)
                    return;

                // A page that is in the middle of placing an order is never sent back, however
                // long it has been idle.
                if (navigationWindow.Content is IOrderPlacement &&
                    (navigationWindow.Content as IOrderPlacement).IsPlacingOrder())
                {
                    return;
                }

                // The tick fires every Time.Timeout seconds and needs idle time strictly above it,
                // so with a timeout of 60 and last activity at 0, the tick at 60 measures 60 and
                // does nothing, while the tick at 120 navigates back.
                TimeSpan diff = DateTime.Now - Initializer.TimeoutTimer.Current();
                if (diff.TotalSeconds > Time.Timeout)
                {
                    // Steps back through the journal until it cannot go back further, ending on
                    // the first page navigated to.
                    while (navigationWindow?.NavigationService != null)
                    {
                        if (!navigationWindow.NavigationService.CanGoBack)
                            break;
                        navigationWindow?.NavigationService?.GoBack();
                    }
                }
            };
            dispatcherTimer.Interval = new TimeSpan(0, 0, Time.Timeout);
            dispatcherTimer.Start();
        }
    }
}
