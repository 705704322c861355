/*
 * A grouped record filled from the bundled data's "Banner" array.
 */
namespace GALVAZA.Mobile.Models
{
	public class Banner : ModelGrouping
	{
	}
}
