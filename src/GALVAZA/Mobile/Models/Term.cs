/*
 * A grouped record filled from the bundled data's "Term" array.
 */
namespace GALVAZA.Mobile.Models
{
	public class Term : ModelGrouping
	{
	}
}
