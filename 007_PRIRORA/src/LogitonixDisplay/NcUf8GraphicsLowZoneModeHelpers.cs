/*
 * Converts a NucleusX low-zone mode and a bar display style into the NcUf8 low-zone mode, and
 * turns a control position fraction into the 16-bit bar value sent with that mode.
 * GetUf8GraphicsBarValue first runs the conversion with Bar, then picks its scaling formula from
 * the resulting NcUf8 mode, so the two methods must stay in step. Invalid positions and unhandled
 * modes are traced as errors and yield 0.
 */
namespace PRIRORA.LogitonixDisplay
{
	using System;
	using System.Diagnostics;
	using Severity;
	using NetworkTypes;
	using EvratixDisplay;

	public static class NcUf8GraphicsLowZoneModeHelpers
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NcUf8GraphicsLowZoneMode), SourceLevels.Warning);

		/// <summary>
		/// Non-bar modes map one to one and ignore barValueDisplayMode; only Bar consults it, and
		/// several display modes share one NcUf8 mode, such as LeftFixedSolid and
		/// LeftFixedSliderOnly both giving SolidBar.
		/// </summary>
		public static NcUf8GraphicsLowZoneMode ToNcUf8GraphicsLowZoneMode(this NucleusXGraphicsLowZoneMode lowZoneMode, BarValueDisplayMode barValueDisplayMode)
		{
			switch (lowZoneMode)
			{
				case NucleusXGraphicsLowZoneMode.Off: return NcUf8GraphicsLowZoneMode.Off;
				case NucleusXGraphicsLowZoneMode.BarText: return NcUf8GraphicsLowZoneMode.BarText;
				case NucleusXGraphicsLowZoneMode.AutoStatus: return NcUf8GraphicsLowZoneMode.AutoStatus;
				case NucleusXGraphicsLowZoneMode.Text: return NcUf8GraphicsLowZoneMode.Text;
				case NucleusXGraphicsLowZoneMode.Bar:
					switch (barValueDisplayMode)
					{
						case BarValueDisplayMode.Value: return NcUf8GraphicsLowZoneMode.BarText;
						case BarValueDisplayMode.Pinpoint: return NcUf8GraphicsLowZoneMode.PinpointBar;
						case BarValueDisplayMode.CentreFixedSolid: return NcUf8GraphicsLowZoneMode.SolidBarCentre;
						case BarValueDisplayMode.LeftFixedSolid: return NcUf8GraphicsLowZoneMode.SolidBar;
						case BarValueDisplayMode.LeftFixedSliderOnly: return NcUf8GraphicsLowZoneMode.SolidBar;
						case BarValueDisplayMode.CentreFixedSpread: return NcUf8GraphicsLowZoneMode.SolidBarSpread;
						case BarValueDisplayMode.LeftFixedSpread: return NcUf8GraphicsLowZoneMode.SolidBarSpread;
						case BarValueDisplayMode.Segments: return NcUf8GraphicsLowZoneMode.SegmentedBarBitfield;
					}

					// A Bar display mode not listed above leaves the inner switch and, like any
					// unlisted outer value, ends at Off.
					break;
			}

			return NcUf8GraphicsLowZoneMode.Off;
		}

		public static ushort GetUf8GraphicsBarValue(this BarValueDisplayMode barValueDisplayMode, double controlPositionFraction, bool indicateDefaultValue = false)
		{
			// Value maps to BarText and Segments to SegmentedBarBitfield, and neither has a case
			// below, so those display modes reach the default branch and give 0.
			NcUf8GraphicsLowZoneMode lowZoneMode = NucleusXGraphicsLowZoneMode.Bar.ToNcUf8GraphicsLowZoneMode(barValueDisplayMode);

			if (controlPositionFraction < 0.0 || controlPositionFraction > 1.0)
			{
				s_trace.TraceEvent(TraceEventType.Error, "GetUf8GraphicsBarValue given invalid control position {0}", controlPositionFraction);
				// Out-of-range input returns 0 without the default flag, even when
				// indicateDefaultValue is set.
				return 0;
			}

			double barValue;
			var setValueIfDefault = false;

			switch (lowZoneMode)
			{
				case NcUf8GraphicsLowZoneMode.Off:
					barValue = 0.0; // Ignore value
					break;

				case NcUf8GraphicsLowZoneMode.PinpointBar:
					barValue = controlPositionFraction * 100.0;
					setValueIfDefault = true;
					break;

				case NcUf8GraphicsLowZoneMode.SolidBar:
					barValue = barValueDisplayMode == BarValueDisplayMode.LeftFixedSliderOnly ? (controlPositionFraction - 1.0) * 100.0 : controlPositionFraction * 100.0;
					setValueIfDefault = true;
					break;

				case NcUf8GraphicsLowZoneMode.SolidBarCentre:
					// Centre-zero scaling: 0.75 gives 0.25 * 200 = 50, and 0.5 gives 0.
					barValue = (controlPositionFraction - 0.5) * 200.0;
					setValueIfDefault = true;
					break;

				case NcUf8GraphicsLowZoneMode.SolidBarSpread:
					// CentreFixedSpread mirrors around the midpoint, so 0.25 and 0.75 both give 50.
					// Other spread modes scale linearly, so 0.3 gives 30.
					barValue = barValueDisplayMode == BarValueDisplayMode.CentreFixedSpread ? Math.Abs((controlPositionFraction - 0.5) * 200.0) : (controlPositionFraction * 100.0);
					setValueIfDefault = true;
					break;

				default:
					barValue = 0.0;
					s_trace.TraceEvent(TraceEventType.Error, "GetUf8GraphicsBarValue can't generate bar value from control position for mode {0} / {1}", barValueDisplayMode, lowZoneMode);
					break;
			}

			ushort result = (byte)Math.Round(barValue); // 0x8000 is setValueIfDefault, low byte is value
			// The flag is only added for modes that computed a value, so Pinpoint at 0.5 with
			// indicateDefaultValue gives 50 | 0x8000 = 0x8032.
			if (setValueIfDefault && indicateDefaultValue) result |= 0x8000;
			return result;
		}
	}
}
