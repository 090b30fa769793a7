/*
 * Names three time-plot types with explicit values 0 to 2.
 */
namespace PRIRORA.DisplayUtils
{
	public enum DynTimePlotType { StartOpen = 0, StartClosed = 1, GainReduction = 2 }
}
