/*
 * A grouped record filled from the bundled data's "Html" array.
 */
namespace GALVAZA.Mobile.Models
{
	public class Html : ModelGrouping
	{
	}
}
