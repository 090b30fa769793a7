/*
 * Chooses db (0) or phase (1) as the plotted graph parameter.
 */
namespace PRIRORA.DisplayUtils
{
	public enum EQGraphPlotType { db = 0, phase = 1 }
}
