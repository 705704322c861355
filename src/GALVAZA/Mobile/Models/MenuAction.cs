/*
 * A grouped record filled from the bundled data's "MenuAction" array.
 */
namespace GALVAZA.Mobile.Models
{
	public class MenuAction : ModelGrouping
	{
	}
}
