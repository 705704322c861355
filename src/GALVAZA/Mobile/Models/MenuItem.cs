/*
 * A grouped record filled from the bundled data's "MenuItem" array.
 */
namespace GALVAZA.Mobile.Models
{
	public class MenuItem : ModelGrouping
	{
	}
}
