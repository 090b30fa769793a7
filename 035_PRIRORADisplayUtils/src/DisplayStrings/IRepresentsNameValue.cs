/*
 * Exposes read-only long and short names plus a format component.
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public interface IRepresentsNameValue
	{
		string LongName { get; }
		string ShortName { get; }
		string FormatComponent { get; }
	}
}
