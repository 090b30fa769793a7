/*
 * Lists seven message display kinds, with UnSet as the default zero.
 */
namespace PRIRORA.DisplayUtils
{
	public enum MsgDisplayType { UnSet, Default, Warning, Error, Persistent, Debug, DebugError }
}
