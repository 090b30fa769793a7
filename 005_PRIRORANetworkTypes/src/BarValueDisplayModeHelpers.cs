/*
 * Chooses how a bar-style value display is drawn from a control's prepare arguments. Output that
 * is not valid turns the bar off. Real-valued arguments pick a mode from their DisplayAs kind and
 * travel range. Any other argument type can show only a bitfield for DAW encoders, or nothing.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    public static class BarValueDisplayModeHelpers
    {
		public static BarValueDisplayMode GetBarValueDisplayMode( this PrepareEventArgs prepareArgs )
		{
			BarValueDisplayMode		barValueDisplayMode;

			// Checked first, so output that is not valid overrides every DisplayAs case below.
			if ( prepareArgs.OutputValid != OutputValidity.OutputValid )
			{
				barValueDisplayMode	= BarValueDisplayMode.Off;
			}
			else
			{
				if ( prepareArgs is RealPrepareEventArgs realPrepareArgs )
				{
					switch ( prepareArgs.DisplayAs )
					{
						case DisplayAs.DisplayAsGain:
							// A range that is symmetric about zero, such as -12 to +12, draws from
							// the centre, while 0 to 10 draws from the left. Equality here uses
							// the tolerance of ApproximatelyEquals.
							if ( realPrepareArgs.TravelMin.ApproximatelyEquals( realPrepareArgs.TravelMax * -1.0 ) )
							{
								barValueDisplayMode = BarValueDisplayMode.BarFromCentre;
							}
							else
							{
								barValueDisplayMode = BarValueDisplayMode.BarFromLeft;
							}

							break;

						case DisplayAs.DisplayAsCompThreshold:
							// Compressor and gate thresholds fill from opposite ends, and an
							// inverted travel swaps the end for each.
							barValueDisplayMode = ( realPrepareArgs.TravelInverted
														? BarValueDisplayMode.BarFromLeft
														: BarValueDisplayMode.BarFromRight );
							break;

						case DisplayAs.DisplayAsGateThreshold:
							barValueDisplayMode = ( realPrepareArgs.TravelInverted
														? BarValueDisplayMode.BarFromRight
														: BarValueDisplayMode.BarFromLeft );
							break;

						case DisplayAs.DisplayAsReal:
							barValueDisplayMode = BarValueDisplayMode.BarFromLeft;
							break;

						case DisplayAs.DisplayAsRatio:
							barValueDisplayMode = BarValueDisplayMode.BarFromLeft;
							break;

						case DisplayAs.DisplayAsDawEncoder:
							barValueDisplayMode = BarValueDisplayMode.Bitfield;
							break;

						// Any other DisplayAs on real arguments shows a single dot rather than a
						// bar.
						default:
							barValueDisplayMode = BarValueDisplayMode.SingleDot;
							break;
					}
				}
				else if ( prepareArgs.DisplayAs == DisplayAs.DisplayAsDawEncoder )
				{
					barValueDisplayMode = BarValueDisplayMode.Bitfield;
				}
				else
				{
					barValueDisplayMode = BarValueDisplayMode.Off;
				}
			}

			return barValueDisplayMode;
		}
	}
}
