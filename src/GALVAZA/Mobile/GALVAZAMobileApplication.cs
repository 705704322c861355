/*
 * Application subclass that, on start, stores itself as the static App instance, opens a Database
 * on galvaza.db in the personal folder and builds a disabled one-second timer, logging any failure
 * instead of throwing. When enabled, the timer runs every action in _uiActions and then empties
 * the list. PerformAsync hands work to the thread pool, AddUIAction posts straight to the
 * activity's UI thread, and Exit kills the process.
 */
using System;
using System.IO;
using System.Runtime;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using GALVAZA.Mobile.DataAccess;

namespace GALVAZA.Mobile
{
	[Application]
	public class GALVAZAMobileApplication : Application
	{
		private static GALVAZAMobileApplication _app;
		private System.Timers.Timer _uiTimer;
		private List<Action> _uiActions = new List<Action>();

		public static GALVAZAMobileApplication App { get { return _app; } }
		public Database GALVAZARepository { get; set; }

		public GALVAZAMobileApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			try 
			{
				// Set first, so App stays usable even if database setup below throws.
				GALVAZAMobileApplication._app = this;

				Utility.LogInfo("Initializing Database...");
				this.GALVAZARepository = new Database(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "galvaza.db"));  

				Utility.LogInfo("Database Initialized!!!");

				_uiTimer = new System.Timers.Timer(1000);
				_uiTimer.Elapsed += new ElapsedEventHandler(OnUITimer);
				_uiTimer.Enabled = false;
			}
			catch(Exception ex)
			{
				Utility.LogException(ex);
			}
		}

		private void OnUITimer(object source, ElapsedEventArgs e)
		{
			Utility.LogInfo("OnUITimer: " + _uiActions.Count);

			// Elapsed fires on a pool thread, so the lock guards the list while its actions run
			// and it is cleared.
			lock (_uiActions)
			{
				foreach (Action a in _uiActions)
				{
					a.Invoke();
				}
				_uiActions.Clear();
			}
			Utility.LogInfo("OnUITimer COMPLETE: " + _uiActions.Count);
		}

		public void PerformAsync(WaitCallback action, Activity ctx)
		{
			ThreadPool.QueueUserWorkItem(action);
		}

		public void ToggleUITimer(bool Enabled)
		{
			_uiTimer.Enabled = Enabled;
		}

		public void AddUIAction(Action action, Activity ctx)
		{
			ctx.RunOnUiThread(action);
		}

		/// <summary>
		/// Kills the application process.
		/// </summary>
		public static void Exit()
		{
			Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
		}
	}
}
