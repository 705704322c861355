/*
 * Tests of loading the bundled data at launch. Launch puts a given Database in as the app's
 * repository, records each progress event as "number of total" and the finished event as a flag,
 * and then starts MainActivity, whose OnCreate initializes the repository. The first launch on a
 * new file must load all seven record types. A second Database on the same file must load nothing
 * until Database.DatabaseVersion is raised.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using GALVAZA.Mobile.Activities;
using GALVAZA.Mobile.DataAccess;
using GALVAZA.Mobile.Models;
using Xunit;

namespace GALVAZA.Mobile.Tests
{
	public class DataUpdateTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so the reports list and the flag start empty
		/// in every test.
		/// </summary>
		private readonly List<string> reports = new List<string>();
		private bool updated;

		/// <summary>
		/// Makes a Database on galvaza.db the app's repository, listens to it, and starts the launcher.
		/// </summary>
		private Database Launch(Database db)
		{
			GALVAZAMobileApplication.App.GALVAZARepository = db;
			// The handlers go onto the Database passed in, so each new Database in a test needs
			// its own call to Launch.
			db.OnRepositoryUpdate += (number, total, text) => reports.Add(number + " of " + total);
			db.OnRepositoryUpdated += () => updated = true;
			Launcher.Start(new MainActivity { Intent = new Intent() });
			return db;
		}

		[Fact]
		public void FirstStartLoadsTheBundledData()
		{
			var db = Launch(AppTests.Start().GALVAZARepository);

			Assert.Equal(Database.DatabaseVersion, db.GetModels<DatabaseVersion>().Values.Single().Version);
			// These counts are the numbers of records in each array of Assets/data.json, in the
			// order that Update loads them.
			Assert.Equal(new[] { 3, 2, 2, 2, 2, 2, 2 }, new[] { db.GetDataCount<Port>(), db.GetDataCount<Tariff>(), db.GetDataCount<Term>(),
				db.GetDataCount<Html>(), db.GetDataCount<MenuItem>(), db.GetDataCount<MenuAction>(), db.GetDataCount<Banner>() });
			Assert.Equal("Hamburg", db.GetModel<Port>("PORTS", "HAM").Name);
			// Update calls Load with numbers 1 to 7 and Total 7, so exactly seven reports are
			// expected, in that order.
			Assert.Equal(Enumerable.Range(1, 7).Select(n => n + " of 7"), reports);
			Assert.True(updated);
		}

		[Fact]
		public void LaterStartsLoadOnlyForANewVersion()
		{
			Launch(AppTests.Start().GALVAZARepository);
			reports.Clear();

			// A new Database on the same file holds the same version, so no load and no reports
			// are expected.
			Launch(new Database(AppTests.DatabasePath));
			Assert.Empty(reports);

			// Raising the static version makes the stored one out of date; finally lowers it
			// again, or later tests would see the raised value.
			Database.DatabaseVersion++;
			try
			{
				var db = Launch(new Database(AppTests.DatabasePath));
				Assert.Equal(Database.DatabaseVersion, db.GetModels<DatabaseVersion>().Values.Single().Version);
				Assert.Equal(7, reports.Count);
			}
			finally
			{
				Database.DatabaseVersion--;
			}
		}
	}
}
