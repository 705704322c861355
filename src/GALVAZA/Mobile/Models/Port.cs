/*
 * A grouped record, such as Hamburg under group PORTS, code HAM.
 */
namespace GALVAZA.Mobile.Models
{
	public class Port : ModelGrouping
	{
	}
}
