/*
 * Names four character sets with explicit integer values 0 to 3.
 */
namespace PRIRORA.DisplayUtils
{
	public enum CharacterSet
	{
		Numeric = 0,
		Alphanumeric = 1,
		Common = 2,
		NumericOnly = 3
	}
}
