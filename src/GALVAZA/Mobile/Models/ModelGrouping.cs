using SQLite;

namespace GALVAZA.Mobile.Models
{
	/// <summary>
	/// What the grouped records share: each is stored under its Group and its Code.
	/// </summary>
	public abstract class ModelGrouping : IModelGrouping
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Group { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }

		public string GetGroup()
		{
			return Group;
		}

		public string GetCode()
		{
			return Code;
		}
	}
}
