/*
 * Starts the kiosk application: it reads the command line into the shared Initializer, sends
 * stored crash reports through HockeyApp, offers a download page when an update exists, and runs a
 * dispatcher timer that returns the navigation window to its first page after a period of
 * inactivity.
 */
using Microsoft.HockeyApp;
using PrepaidMini.Interfaces;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace PrepaidMini
{
    public partial class App : Application
	{
		public static string Name = "PrepaidMini";
		public static string ImagesFolder = "Images";
		public static string HockeyAppKey = "YOUR_HOCKEYAPP_APP_ID";
		/// <summary>
		/// Created once with App's statics and shared by every page; its constructor opens the
		/// database and loads the merchant.
		/// </summary>
		public static Initializer Initializer { get; set; } = new Initializer();

		protected override async void OnStartup(StartupEventArgs e)
		{
			// Runs before base.OnStartup so ForceUpdate is already set when the Startup handlers
			// run.
			ProcessCommandLine(e);
			base.OnStartup(e);

			ScheduleTimeoutTask();

			HockeyClient.Current.Configure(HockeyAppKey)
				.SetContactInfo("Sample Support", "support@example.com");
			await HockeyClient.Current.SendCrashesAsync();

			// If the user accepts, the download page opens in the default browser and the main
			// window closes.
			if (await HockeyClient.Current.CheckForUpdatesAsync())
			{
				if (MessageBox.Show("There is a new version available.\n\n" + 
									"Do you want to download it now ?",
									"Question", 
									MessageBoxButton.YesNo, 
									MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					Process.Start(String.Format("https://rink.hockeyapp.net/apps/{0}", HockeyAppKey));
					Application.Current.MainWindow?.Close();
				}
			}
		}

		private void ProcessCommandLine(StartupEventArgs e)
		{
			foreach (var item in e.Args)
			{
				// The match is exact and case-sensitive; the first "/update" ends the scan.
				if(item == "/update")
				{
					App.Initializer.ForceUpdate = true;
					break;
				}
			}
		}

		private void ScheduleTimeoutTask()
		{
			var dispatcherTimer = new DispatcherTimer();
			dispatcherTimer.Tick += (sender, e) =>
			{
				// RunUpdaters sets this flag while it downloads, so an update is never cut short
				// by navigation.
				if (Initializer.DisableTimeoutTimer)
				{
					return;
				}

				var window = Application.Current.MainWindow as System.Windows.Navigation.NavigationWindow;
				if (window.Content is Pages.HomePage)
				{
					return;
				}

				if (window.Content is Pages.Settings.ReportsPage || window.Content is Pages.Settings.CashiersPage)
				{
					return;
				}

				IOrderPlacement orderPlacement = window.Content as IOrderPlacement;
				if (orderPlacement != null)
				{
					if (orderPlacement.IsPlacingOrder())
					{
						return;
					}
				}

				// The tick interval equals the timeout, so with a timeout T the return happens
				// between T and 2T seconds after the last reset. For T=60 and a reset at t=1, the
				// tick at t=60 sees 59 seconds and does nothing, and the tick at t=120 sees 119
				// and navigates back.
				if ((DateTime.Now - Initializer.TimeoutTimer.Current()).TotalSeconds > Time.Timeout)
				{
					// Walks the journal back entry by entry until nothing is left, which lands on
					// the first page.
					while (window?.NavigationService != null && window.NavigationService.CanGoBack)
					{
						window?.NavigationService?.GoBack();
					}
				}
			};
			dispatcherTimer.Interval = new TimeSpan(0, 0, Time.Timeout);
			dispatcherTimer.Start();
		}
    }
}
