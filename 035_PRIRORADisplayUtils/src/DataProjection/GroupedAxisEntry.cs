/*
 * Adds untyped Grouping and Key properties to a titled AxisEntry.
 */
namespace PRIRORA.DisplayUtils.DataProjection
{
	public class GroupedAxisEntry : AxisEntry
	{
		public object Grouping { get; set; }
		public object Key { get; set; }

		public GroupedAxisEntry(object title) : base(title)
		{
		}
	}
}
