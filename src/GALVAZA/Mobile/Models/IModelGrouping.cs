namespace GALVAZA.Mobile.Models
{
	/// <summary>
	/// A record that is looked up by its group and its code within that group.
	/// </summary>
	public interface IModelGrouping : IModelId
	{
		string GetGroup();
		string GetCode();
	}
}
