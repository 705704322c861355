/*
 * Tests of start-up. Start creates the Personal folder if needed, deletes galvaza.db there, then
 * builds the application and runs its OnCreate, so each test begins on a new, empty database. The
 * tests check that the repository opens with every table empty, that UI actions run and async work
 * moves to another thread, and that a screen can read its Key only after it has been launched.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using GALVAZA.Mobile.Activities;
using GALVAZA.Mobile.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALVAZA.Mobile.Tests
{
	/// <summary>
	/// Parallel runs are off for the whole assembly because all test classes share this file path,
	/// the static GALVAZAMobileApplication.App and the static Database.DatabaseVersion.
	/// </summary>
	public class AppTests
	{
		public static readonly string DatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "galvaza.db");

		/// <summary>
		/// Creates the application as the host does, on a fresh galvaza.db.
		/// </summary>
		public static GALVAZAMobileApplication Start()
		{
			// File.Delete ignores a missing file but throws if the folder is missing, so the
			// folder is made first.
			Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
			File.Delete(DatabasePath);
			var app = new GALVAZAMobileApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
			app.OnCreate();
			return app;
		}

		[Fact]
		public void StartOpensTheRepositoryOnItsTables()
		{
			var app = Start();

			Assert.Same(app, GALVAZAMobileApplication.App);
			var db = app.GALVAZARepository;
			Assert.All(new[] { db.GetDataCount<DatabaseVersion>(), db.GetDataCount<Html>(), db.GetDataCount<MenuAction>(), db.GetDataCount<MenuItem>(),
				db.GetDataCount<Tariff>(), db.GetDataCount<Term>(), db.GetDataCount<Banner>(), db.GetDataCount<Port>() }, count => Assert.Equal(0, count));
		}

		[Fact]
		public void UIActionsRunAndAsyncWorkRunsOnAnotherThread()
		{
			var app = Start();
			bool ran = false;
			app.AddUIAction(() => ran = true, new MainActivity());
			Assert.True(ran);

			int thread = Thread.CurrentThread.ManagedThreadId;
			var done = new ManualResetEvent(false);
			app.PerformAsync(state => { thread = Thread.CurrentThread.ManagedThreadId; done.Set(); }, null);
			// The wait is capped at 5000 ms, so work that never runs fails the test instead of
			// hanging it.
			Assert.True(done.WaitOne(5000));
			Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, thread);
		}

		[Fact]
		public void ScreenReadsItsKeyOnceSetUp()
		{
			Start();
			var screen = new MainActivity { Intent = new Intent().PutExtra("Key", "PORTS") };
			// Until OnCreate has run, Key is expected to throw rather than give "PORTS", even
			// though the Intent already has the extra.
			Assert.Throws<NullReferenceException>(() => screen.Key);

			Launcher.Start(screen);

			Assert.Equal("PORTS", screen.Key);
			// MainActivity.OnCreate sets the layout to MatchParent, which the stub Window records
			// as -1.
			Assert.Equal(ViewGroup.LayoutParams.MatchParent, screen.Window.Width);
		}
	}
}
