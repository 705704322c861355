/*
 * Integer key of every stored record; AddModels matches rows by it.
 */
namespace GALVAZA.Mobile.Models
{
	public interface IModelId
	{
		int Id { get; set; }
	}
}
