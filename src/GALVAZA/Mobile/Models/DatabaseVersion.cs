/*
 * A stored version row, checked against Database.DatabaseVersion by the tests.
 */
using SQLite;

namespace GALVAZA.Mobile.Models
{
	public class DatabaseVersion : IModelId
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public int Version { get; set; }
	}
}
