/*
 * A grouped record filled from the bundled data's "Tariff" array.
 */
namespace GALVAZA.Mobile.Models
{
	public class Tariff : ModelGrouping
	{
	}
}
