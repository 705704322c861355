/*
 * Tests of the Database's lookups, lists, caches and merges, each on a new galvaza.db made by
 * AppTests.Start. Helpers build grouped records and pass a null activity to AddGroupModels. The
 * tests check lookups by group and code, by Id and by predicate; lists that filter, order, take
 * and group; the Port and Tariff caches; merges by group and code or by Id, with their change
 * counts; how HasUpdate compares two items; and that a failing statement raises SQLiteException.
 */
using System.Collections.Generic;
using System.Linq;
using GALVAZA.Mobile.DataAccess;
using GALVAZA.Mobile.Models;
using SQLite;
using Xunit;

namespace GALVAZA.Mobile.Tests
{
	public class DatabaseTests
	{
		/// <summary>
		/// xUnit builds a new instance per test, so every test gets a freshly deleted database.
		/// </summary>
		private readonly Database db = AppTests.Start().GALVAZARepository;

		/// <summary>
		/// No table is made for Blob; it serves the byte[] case of HasUpdate and a statement that
		/// must fail.
		/// </summary>
		public class Blob
		{
			[PrimaryKey]
			public int Id { get; set; }
			public byte[] Data { get; set; }
		}

		private static T Item<T>(string group, string code, string name) where T : ModelGrouping, new()
		{
			return new T { Group = group, Code = code, Name = name };
		}

		private int Add<T>(bool update, List<T> items, params T[] remove) where T : ModelGrouping, new()
		{
			return db.AddGroupModels(items, update, remove.ToList(), null);
		}

		[Fact]
		public void LookupsReturnTheRecordOrNull()
		{
			var port = Item<Port>("G", "A", "Alpha");
			// Same code A under group H, so the lookup must match on group as well as code.
			Add(false, new List<Port> { port, Item<Port>("H", "A", "Other") });

			Assert.Equal("Alpha", db.GetModel<Port>("G", "A").Name);
			Assert.Null(db.GetModel<Port>("G", "B"));
			// Relies on the add writing the generated Id back into port.
			Assert.Equal("Alpha", db.GetModel<Port>(port.Id).Name);
			Assert.Null(db.GetModel<Port>(port.Id + 100));
			Assert.Equal(port.Id, db.GetModel<Port>(p => p.Name == "Alpha").Id);
			Assert.Null(db.GetModel<Port>(p => p.Name == "None"));
		}

		[Fact]
		public void ListsFilterOrderTakeAndGroup()
		{
			Add(false, new List<Term> { Item<Term>("G", "C", "c"), Item<Term>("G", "A", "a"), Item<Term>("G", "B", "b"), Item<Term>("H", "A", "h") });

			Assert.Equal(new[] { "A", "B", "C" }, db.GetModels<Term>("G").Keys.OrderBy(k => k));
			// Group G is filtered, ordered by Name and cut to 2: c, a, b gives a, b.
			Assert.Equal(new[] { "a", "b" }, db.GetModels<Term>(t => t.Group == "G", t => t.Name, 2).Select(t => t.Name));
			var all = db.GetAllModels<Term>();
			// GetAllModels is keyed first by group, then by code.
			Assert.Equal("a", all["G"]["A"].Name);
			Assert.Equal("h", all["H"]["A"].Name);
		}

		[Fact]
		public void PortAndTariffCachesHoldUntilReset()
		{
			db.Reset(false);
			Assert.Empty(db.GetModels((Port p) => true, null, null));
			Assert.Empty(db.GetModels((Tariff t) => true, null, null));

			Add(false, new List<Port> { Item<Port>("G", "A", "a") });
			Add(false, new List<Tariff> { Item<Tariff>("G", "A", "a") });
			// The new rows are not expected yet: for Port and Tariff these queries answer from
			// what Reset last loaded.
			Assert.Empty(db.GetModels((Port p) => true, null, null));
			Assert.Empty(db.GetModels((Tariff t) => true, null, null));

			db.Reset(false);
			Assert.Single(db.GetModels((Port p) => true, null, null));
			Assert.Single(db.GetModels((Tariff t) => true, null, null));
		}

		[Fact]
		public void AddGroupModelsMergesByGroupAndCode()
		{
			Assert.Equal(3, Add(false, new List<Banner> { Item<Banner>("G", "A", "a"), Item<Banner>("G", "B", "b"), Item<Banner>("G", "C", "c") }));
			int id = db.GetModel<Banner>("G", "A").Id;
			// With update false, an existing group and code counts 0 and keeps its old Name.
			Assert.Equal(0, Add(false, new List<Banner> { Item<Banner>("G", "A", "changed") }));
			Assert.Equal("a", db.GetModel<Banner>("G", "A").Name);

			// A changes, B is unchanged, D is new, C is removed and X was never stored.
			Assert.Equal(3, Add(true, new List<Banner> { Item<Banner>("G", "A", "changed"), Item<Banner>("G", "B", "b"), Item<Banner>("G", "D", "d") },
				Item<Banner>("G", "C", null), Item<Banner>("G", "X", null)));
			Assert.Equal("changed", db.GetModel<Banner>("G", "A").Name);
			// The changed record keeps its Id, so it is updated in place and not replaced.
			Assert.Equal(id, db.GetModel<Banner>("G", "A").Id);
			Assert.Equal(new[] { "A", "B", "D" }, db.GetModels<Banner>("G").Keys.OrderBy(k => k));
		}

		[Fact]
		public void AddModelsMergesById()
		{
			var version = new DatabaseVersion { Version = 1 };
			var none = new List<DatabaseVersion>();
			Assert.Equal(1, db.AddModels(new List<DatabaseVersion> { version }, true, none, null));
			// With update false, an existing Id counts 0 even though its Version differs.
			Assert.Equal(0, db.AddModels(new List<DatabaseVersion> { new DatabaseVersion { Id = version.Id, Version = 2 } }, false, none, null));
			// With update true but the same values, nothing changes and the count is 0.
			Assert.Equal(0, db.AddModels(new List<DatabaseVersion> { new DatabaseVersion { Id = version.Id, Version = 1 } }, true, none, null));
			Assert.Equal(1, db.AddModels(new List<DatabaseVersion> { new DatabaseVersion { Id = version.Id, Version = 2 } }, true, none, null));
			Assert.Equal(2, db.GetModel<DatabaseVersion>(version.Id).Version);

			// Items in the remove list are deleted by Id, and each deletion counts 1.
			Assert.Equal(1, db.AddModels(none, true, new List<DatabaseVersion> { new DatabaseVersion { Id = version.Id } }, null));
			Assert.Equal(0, db.GetDataCount<DatabaseVersion>());
		}

		[Fact]
		public void HasUpdateIgnoresIdBytesAndNullsOnTheFirstItem()
		{
			// The Ids differ and the first item's Name is null, yet this gives false: Id and nulls
			// on the first item are not compared.
			Assert.False(db.HasUpdate(new Port { Id = 1, Code = "A" }, new Port { Id = 2, Code = "A", Name = "n" }));
			// Differing byte[] values give false, so byte arrays are not compared.
			Assert.False(db.HasUpdate(new Blob { Data = new byte[] { 1 } }, new Blob { Data = new byte[] { 2 } }));
			// Argument order matters: Name set on the first item and null on the second gives
			// true.
			Assert.True(db.HasUpdate(new Port { Code = "A", Name = "n" }, new Port { Code = "A" }));
		}

		[Fact]
		public void AFailingStatementRaisesSQLiteException()
		{
			// Blob has no table, so the delete fails with SQLite's general Error code, which Run
			// rethrows as SQLiteException.
			Assert.Equal(SQLite3.Result.Error, Assert.Throws<SQLiteException>(() => db.Delete(new Blob())).Result);
		}
	}
}
