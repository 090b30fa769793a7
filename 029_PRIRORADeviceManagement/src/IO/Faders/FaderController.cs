using System;
using System.Diagnostics;

using Options;

using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.IO.Faders
{
	public class FaderController
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FaderController", SourceLevels.Warning);

		/// <summary>
		/// For the minimum ... this will not generally be 0, however most car firmwares now use this as the basis 
		/// of the minimum when publishing fader positions
		/// </summary>
		public static readonly int MinFaderPosition = 0;

		/// <summary>
		/// For the fader range... this can vary per console variant
		/// </summary>
		public static readonly int MaxFaderPosition = Options.Options.HasHighResolutionFaders ? 32767 : 4095;

		/// <summary>
		/// Scale from a 12-bit range: 1 for max 4095, 8 for max 32767.
		/// </summary>
		private static readonly int s_faderResolutionScaling = (MaxFaderPosition + 1) / 4096;

		/// <summary>
		/// The portion of the bottom of the fader range used up for an AFL/PFL zone.  Will be zero if the console doesn't have
		/// a backstop AFL/PFL.
		/// </summary>
		private static readonly double s_pflZoneFraction = Options.Options.HasBackstopPfl ? 100.0 / 4950.0 : 0.0;

		/// <summary>
		/// The amount that the fader timestamp can vary but only be counted as a move... this can be calibrated
		/// to reduce the jitter applied to the logic
		/// Similarly this is set to a scaled value.
		/// </summary>
		public static readonly int FaderMoveThreshold = 2 * s_faderResolutionScaling;

		private static readonly int LowEndstopPlayAmount = 10 * s_faderResolutionScaling;
		private static readonly int HighEndstopPlayAmount = 10 * s_faderResolutionScaling;

		public int FaderIndex { get; }

		int m_minPhysicalPositionToUse;
		int m_maxPhysicalPositionToUse;

		readonly FaderMotorEnable m_faderMotorEnable;
		readonly FaderPositionOutput m_faderPositionOutput;
		readonly IControlsFaderBackstopPfl m_backstopPflController;

		FaderPositionAssignerControl m_faderPositionAssignerControl;

		int FaderPhysicalPosition { get; set; } = MinFaderPosition;

		/// <summary>
		/// The current transformed position of the fader.  You should use <see cref="FaderStateChecker"/> if you
		/// want to actually inspect changes in the fader position.
		/// </summary>
		internal int FaderPosition => TransformPhysicalToModel(FaderPhysicalPosition);

		bool m_touched;

		int? m_lastRequestedModelPosition;

		// See code comment in HandleTouchEvent
		private static readonly int s_midFaderPosition = MinFaderPosition + (MaxFaderPosition - MinFaderPosition) / 2;
		/// <summary>
		/// Tolerance for PositionMatchesRequested: 40 counts for max 4095, 327 for 32767.
		/// </summary>
		private static readonly int s_maxDrift = MaxFaderPosition / 100;
		/// <summary>
		/// Indices into s_calibrationPositions (0 min, 1 mid, 2 max); odd and even faders run the
		/// sequence in opposite directions, both ending at min.
		/// </summary>
		private static readonly int[] s_calibrationPointsEvenFaders = new[] { 0, 1, 2, 1, 2, 0 };
		private static readonly int[] s_calibrationPointsOddFaders = new[] { 2, 1, 0, 1, 2, 0 };
		public static readonly int NumCalibrationSteps = s_calibrationPointsEvenFaders.Length;

		private static readonly int[] s_calibrationPositions = new[] { MinFaderPosition, s_midFaderPosition, MaxFaderPosition };
		private static readonly int s_numCalibrationPositions = s_calibrationPositions.Length;

		// During calibration start, set these to the fader positions for each calibration position
		private readonly int[] m_readPositions = new int[s_numCalibrationPositions];
		private readonly int[] m_numReadings = new int[s_numCalibrationPositions];

		private enum CalibrationModeState
		{
			Off,
			CalibrationActive,
			CalibrationCancelled
		}

		private CalibrationModeState m_calibrationModeState = CalibrationModeState.Off;

		bool m_newCalibrationFaderPosition; // true if new position read in calibration mode
		public bool InCalibrationMode => m_calibrationModeState != CalibrationModeState.Off;
		public bool CalibrationCancelled => (m_calibrationModeState == CalibrationModeState.CalibrationCancelled);

		public FaderController(int faderIndex, FaderMotorEnable faderMotorEnable, FaderPositionOutput faderPositionOutput, IControlsFaderBackstopPfl backstopPflController = null)
		{
			FaderIndex = faderIndex;
			m_faderMotorEnable = faderMotorEnable;
			m_faderPositionOutput = faderPositionOutput;
			m_backstopPflController = backstopPflController;
			m_touched = false;

			m_minPhysicalPositionToUse = MinFaderPosition;
			m_maxPhysicalPositionToUse = MaxFaderPosition;
		}

		public void SetFaderPositionAssignerControl(FaderPositionAssignerControl control)
		{
			m_faderPositionAssignerControl = control;
		}

		public void HandleTileDisconnect()
		{
			if (m_touched)
			{
				s_trace.TraceEvent(TraceEventType.Error, "HandleTileDisconnect: Passing in un-touch on disconnection.");
				HandleTouchEvent(0);
			}

			if (InCalibrationMode)
			{
				m_calibrationModeState = CalibrationModeState.CalibrationCancelled;
			}
		}

		public void HandleTouchEvent(byte state)
		{
			if (InCalibrationMode)
			{
				return;
			}

			// Any non-zero state means touched.
			m_touched = (state > 0);

			// Disable motor if touched
			if (m_touched)
			{
				m_faderMotorEnable.Enable = false;
			}

			m_faderPositionAssignerControl
				?.HandleTouchEvent(m_touched);

			// Only turn the motor back on if the fader position isn't where we requested it
			// This fixes a problem where a windows machine hiccoughs away then comes back containing
			// the last written position and resends it.
			if (!m_touched && !PositionMatchesRequested(FaderPhysicalPosition))
			{
				m_faderMotorEnable.Enable = true;
			}
		}

		/// <summary>
		/// Perform a resend that is similar to a touch event, but don't actually treat it as one.
		/// We use this alongside a sequence of SetPosition calls to ensure that on reconnect we kick
		/// the relay off, set the new position, then re-engage.
		/// </summary>
		public void ReapplyFaderPosition()
		{
			// If we have a fader being controlled then don't touch it
			if (!m_touched)
			{
				m_faderMotorEnable.Enable = true;
			}
		}

		private bool PositionMatchesRequested(int position)
		{
			// Compares against the last physical position sent, not the model position.
			return Math.Abs(position - m_faderPositionOutput.Position) <= s_maxDrift;
		}

		public void HandlePositionEvent(int position)
		{
			FaderPhysicalPosition = position;

			if (InCalibrationMode)
			{
				m_newCalibrationFaderPosition = true;
				return;
			}

			// If touched generate a position change event in the logic
			if (m_touched)
			{
				if (m_faderPositionAssignerControl != null)
				{
					var transformedPos = TransformPhysicalToModel(position);
					m_faderPositionAssignerControl.HandlePositionEvent(transformedPos);
					s_trace.TraceEvent(TraceEventType.Verbose, "Injecting physical position: {0}, model position: {1}", position, transformedPos);
				}
			}
			else
			{
				// Fader may have been moved from commands in software.  If motor enable is off while untouched, 
				// position messages could be due to the relay engaging/disengaging the motor.  At least one SDI
				// was seen in May '18 to be having problems in this area.
				// The simplest way to detect whether it is a software command causing motion is to do a comparison
				// with what the last fader position sent to the tile was.  If it's different, then we switch the
				// motor back on
				if (!(m_faderMotorEnable.Enable || PositionMatchesRequested(position)))
				{
					m_faderMotorEnable.Enable = true;
				}
			}
		}

		/// <summary>
		/// A new absolute software move value has been sent
		/// </summary>
		public void SetPosition(int position)
		{
			// Repeats of the same model position are dropped; SetFaderMinMax clears the last one
			// so the next request is always sent.
			if (!InCalibrationMode && position != m_lastRequestedModelPosition)
			{
				m_lastRequestedModelPosition = position;

				int untransformedPos = TransformModelToPhysical(position);

				SetFaderPositionAndMotorEnable(untransformedPos, m_touched);
				s_trace.TraceEvent(TraceEventType.Verbose, "Setting model position: {0}, physical position: {1}", position, untransformedPos);
			}
		}

		/// <summary>
		/// A utility method to set the fader position and the motor enable bits.
		/// </summary>
		private void SetFaderPositionAndMotorEnable(int position, bool touched)
		{
			m_faderPositionOutput.Position = position;
			// If we have a fader not being controlled by the user then engage the motor
			if (!touched)
			{
				m_faderMotorEnable.Enable = true;
			}
		}

		/// <summary>
		/// Goes from an input value relative to the input minimum and input maximum to
		/// a value relative to the output minimum and output maximum
		/// </summary>
		static private double LinearScale(double inputValue, double minInputValue, double maxInputValue, double minOutputValue, double maxOutputValue)
		{
			// Divides by the range width, so equal min and max give infinity or NaN before the int
			// cast.
			var scaledInput = (inputValue - minInputValue) / (maxInputValue - minInputValue);
			return minOutputValue + (scaledInput * (maxOutputValue - minOutputValue));
		}

		/// <summary>
		/// Takes an input position/value relative to the min/max physical hardware
		/// and transforms it to the min/max range that is consistent across all consoles.
		/// </summary>
		/// <param name="inputPhysicalValue"></param>
		/// <returns></returns>
		int TransformPhysicalToModel(int inputPhysicalValue)
		{
			// Physical input is clamped to the calibrated range first, so readings inside the PFL
			// zone map to model 0. With min 400 and max 3600 at max 4095, physical 2000 gives
			// model 2047.
			return (int) LinearScale(
				Math.Min(Math.Max(inputPhysicalValue, m_minPhysicalPositionToUse), m_maxPhysicalPositionToUse), 
				m_minPhysicalPositionToUse, m_maxPhysicalPositionToUse,
				MinFaderPosition, MaxFaderPosition
				);
		}

		/// <summary>
		/// Takes an input position/value relative to the min/max range that is consistent across all consoles
		/// and transforms it to the min/max range to the physical hardware.
		/// </summary>
		/// <param name="inputModelValue"></param>
		/// <returns></returns>
		int TransformModelToPhysical(int inputModelValue)
		{
			// Model values are not clamped; outside 0..MaxFaderPosition they map outside the
			// calibrated range.
			return (int) LinearScale(
				inputModelValue,
				MinFaderPosition, MaxFaderPosition,
				m_minPhysicalPositionToUse, m_maxPhysicalPositionToUse
			);
		}

		public void SetFaderNotchParameters()
		{
			if (m_backstopPflController != null)
			{
				m_backstopPflController.SetFaderBackstopPflNotchPosition(m_minPhysicalPositionToUse);
				m_backstopPflController.SetFaderBackstopPflEnable(true);
			}
		}

		public void StartCalibration()
		{
			s_trace.TraceEvent(TraceEventType.Information, $"Starting calibration for fader {FaderIndex}");
			// Each reading starts at its target position, so min is only raised and max only
			// lowered by the Max/Min readings.
			m_calibrationModeState = CalibrationModeState.CalibrationActive;
			for (int i = 0; i < s_numCalibrationPositions; i++)
			{
				m_readPositions[i] = s_calibrationPositions[i];
				m_numReadings[i] = 0;
			}

			if (m_backstopPflController != null)
			{
				m_backstopPflController.SetFaderBackstopPflEnable(false);
			}

			// Move fader to start of calibration
			SetFaderPositionAndMotorEnable(s_midFaderPosition, false);
		}

		public void SetPositionFromCalibrationStep(int step)
		{
			if (m_calibrationModeState == CalibrationModeState.CalibrationActive)
			{
				if (CalibrationStepValid(step))
				{
					SetFaderPositionAndMotorEnable(CalibrationStepToFaderPosition(step), false);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, "SetFaderPositionFromCalibrationStep for fader {0} given invalid step {1}.", FaderIndex, step);
				}
			}
		}

		private static bool CalibrationStepValid(int step)
		{
			return (0 <= step && step < NumCalibrationSteps);
		}

		private int CalibrationStepToFaderPosition(int step)
		{
			int point = CalibrationStepToPoint(step);
			return s_calibrationPositions[point];
		}

		private int CalibrationStepToPoint(int step)
		{
			return (FaderIndex % 2 != 0 ? s_calibrationPointsOddFaders[step] : s_calibrationPointsEvenFaders[step]);
		}

		public void EndCalibration()
		{
			int newMinPosition;
			int newMaxPosition;

			if (m_calibrationModeState == CalibrationModeState.CalibrationActive)
			{
				// Calculate average readings if we've not got any, and use set positions instead
				for (int i = 0; i < s_numCalibrationPositions; i++)
				{
					// Only the mid point accumulates sums; end points keep one value with count 1
					// and are not divided.
					if (m_numReadings[i] > 1)
					{
						m_readPositions[i] = m_readPositions[i] / m_numReadings[i];
					}

					s_trace.TraceEvent(TraceEventType.Information, "Calibration for fader {0}: point {1}, count {2}, setpos {3}, readpos {4}", FaderIndex, i, m_numReadings[i], s_calibrationPositions[i], m_readPositions[i]);
				}

				// Check for bad calibration - i.e. not increasing in that order. If seem, reset
				// to use default calibration values
				bool badCalibration = false;
				for (int i = 1; i < s_numCalibrationPositions; i++)
				{
					// Non-increasing readings fall back to the nominal positions.
					badCalibration |= (m_readPositions[i - 1] > m_readPositions[i]);
				}
				if (badCalibration)
				{
					Array.Copy(s_calibrationPositions, m_readPositions, s_numCalibrationPositions);
					s_trace.TraceEvent(TraceEventType.Error, "Bad calibration for fader {0}; resetting to default calibration", FaderIndex);
				}

				// Min value: first calibration point, plus the PFL zone (none for faders with no backstop PFL)
				newMinPosition = ((m_backstopPflController != null) ? (int)(m_readPositions[0] + (((m_readPositions[s_numCalibrationPositions - 1] - m_readPositions[0]) * s_pflZoneFraction))) : m_readPositions[0]);

				// Max value: last calibration point, minus endstop play
				newMaxPosition = m_readPositions[s_numCalibrationPositions - 1];
			}
			else
			{
				// Use current settings as new min/max positions
				newMinPosition = m_minPhysicalPositionToUse;
				newMaxPosition = m_maxPhysicalPositionToUse;
				s_trace.TraceEvent(TraceEventType.Warning, "Fader Calibration for fader {0} cancelled so retaining previous calibration", FaderIndex);
			}

			SetFaderMinMax(newMinPosition, newMaxPosition);
		}

		public void GetFaderMinMax(
			out int minPhysicalPosition,
			out int maxPhysicalPosition
		)
		{
			minPhysicalPosition = m_minPhysicalPositionToUse;
			maxPhysicalPosition = m_maxPhysicalPositionToUse;
		}

		private void CheckNewFaderMinMax(int minPhysicalPosition, int maxPhysicalPosition)
		{
			// check the min and max positions
			const double percentTolerance = 0.10;  // 10%
			int absoluteTolerance = (int)(MaxFaderPosition * percentTolerance);

			if (Math.Abs(MinFaderPosition - minPhysicalPosition) > absoluteTolerance)
			{
				s_trace.TraceEvent(TraceEventType.Warning, $"New minimum fader value was outside tolerance for minimum value: {minPhysicalPosition}, Fader index {FaderIndex}");
			}
			if (Math.Abs(MaxFaderPosition - maxPhysicalPosition) > absoluteTolerance)
			{
				s_trace.TraceEvent(TraceEventType.Warning, $"New maximum fader value was outside tolerance for maximum value: {maxPhysicalPosition}, Fader index {FaderIndex}");
			}
		}

		public void SetFaderMinMax(
			int minPhysicalPosition,
			int maxPhysicalPosition
		)
		{
			// check the min and max positions
			CheckNewFaderMinMax(minPhysicalPosition, maxPhysicalPosition);

			// Now store off the new, otherwise it'll mess with the
			// calculating transformed values
			m_minPhysicalPositionToUse = minPhysicalPosition;
			m_maxPhysicalPositionToUse = maxPhysicalPosition;

			// Cleared before SetPosition(0), which checks InCalibrationMode and the last request,
			// so the fader is always driven to model 0 after new limits.
			m_calibrationModeState = CalibrationModeState.Off;
			m_lastRequestedModelPosition = null;

			SetPosition(0);
			SetFaderNotchParameters();

			m_faderPositionAssignerControl?.RefreshDisplay();
		}

		public void AddCalibrationReading(int step)
		{
			if (InCalibrationMode && CalibrationStepValid(step))
			{
				if (m_newCalibrationFaderPosition)
				{
					m_newCalibrationFaderPosition = false;
					int newFaderPosition = FaderPhysicalPosition;
					// Clamp fader position in range allowab;e for this fader
					newFaderPosition = Math.Min(newFaderPosition, MaxFaderPosition);
					newFaderPosition = Math.Max(newFaderPosition, MinFaderPosition);
					int point = CalibrationStepToPoint(step);
					// Simple integration of readings, but for faders 0 and 2,
					// takes into account the backlash
					if (point == 0)
					{
						// LowEnd Stop, take the largest reading for the 0 value fader position
						newFaderPosition += LowEndstopPlayAmount;
					}
					else if (point == s_numCalibrationPositions - 1)
					{
						// HighEnd Stop, take the smallest reading for the max value fader position
						newFaderPosition -= HighEndstopPlayAmount;
					}
					
					// Provide a min/max depending upon if the point is an endstop
					if (point == 0)
					{
						m_readPositions[point] = Math.Max(m_readPositions[point], newFaderPosition);
						m_numReadings[point] = 1;
					}
					else if (point == s_numCalibrationPositions - 1)
					{
						m_readPositions[point] = Math.Min(m_readPositions[point], newFaderPosition);
						m_numReadings[point] = 1;
					}
					else
					{
						if (m_numReadings[point] == 0)
						{
							m_readPositions[point] = newFaderPosition;
						}
						else
						{
							m_readPositions[point] += newFaderPosition;
						}
						m_numReadings[point]++;
					}

					s_trace.TraceEvent(TraceEventType.Information, "Got calibration reading: fader {0}, point {1}, num {2}, setpos {3}, readpos {4}", FaderIndex, point, m_numReadings[point], CalibrationStepToFaderPosition(step), newFaderPosition);
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Error, "No new calibration value: step {0}, fader {1}", step, FaderIndex);
				}
			}
		}
	}
}
