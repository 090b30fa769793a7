/*
 * Maps a real value onto a slider position on a fixed 0..10 scale through an ILaw, and maps
 * positions back to values. Set requests for ControlPosition are limited to the scale, turned into
 * a value through the law and pushed to Value. Set requests for InputValue are turned into
 * positions and go down the same path. A value from the server is stored on arrival, but it is
 * applied to InputValue and ControlPosition only while IsProcessingInput is false; when processing
 * ends, the stored value is applied. Without a law, each conversion logs an error and falls back
 * to MinControlPosition or Minimum.
 */
using System;
using System.Diagnostics;
using PRIRORA.LgxProperties;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.LgxViewModel
{

#nullable enable
	public class LgxRealValueViewModel : LgxPropertyViewModel<double>
	{
		/// <summary>
		/// The control scale runs from 0 to 10, so ControlPositionRange equals MaxControlPosition
		/// minus MinControlPosition.
		/// </summary>
		public const double MinControlPosition = 0;
		public const double MaxControlPosition = 10;
		public const double ControlPositionRange = 10;

		public Action<bool>? SendTouchSense { get; set; }

		/// <summary>
		/// UpdateDisplayString uses this parser; a null result leaves Value unchanged.
		/// </summary>
		public Func<string, double?>? ParseValueString { get; set; }

		/// <summary>
		/// indicates that values sent to the server should be sent unclamped
		/// </summary>
		public bool ServerValueUnclamped { get; }

		/// <summary>
		/// use in delta mode when adjusting Min and Max just after setting Min/Max, or dragging to midway of slider
		/// </summary>
		public bool InDeltaMode { get; set; }

		/// <summary>
		/// last value sent from the server, either to adjust the value, or to update it after processing is complete.
		/// </summary>
		public double? LatestValueFromServer { get; private set; }

		/// <summary>
		/// Each property is registered under its own name so that RegisterElements can publish it;
		/// Law is created without AddProperty, so it is never published.
		/// </summary>
		public LgxRealValueViewModel(bool serverValueUnclamped = false)
		{
			ServerValueUnclamped = serverValueUnclamped;
			AddProperty(IsProcessingInput = new LgxProperty<bool>(), nameof(IsProcessingInput));
			AddProperty(InputValue = new LgxProperty<double>(), nameof(InputValue));
			// Requests to set InputValue or ControlPosition are handled by the update methods
			// rather than stored as given.
			InputValue.RequestSetDelegate += UpdateInputValue;
			AddProperty(Minimum = new LgxProperty<double>(), nameof(Minimum));
			AddProperty(Maximum = new LgxProperty<double>(), nameof(Maximum));
			AddProperty(TravelMultiplier = new LgxProperty<double>(), nameof(TravelMultiplier));
			AddProperty(InfiniteRotationMode = new LgxProperty<bool>(), nameof(InfiniteRotationMode));
			AddProperty(CrossesZero = new LgxProperty<bool>(), nameof(CrossesZero));

			AddProperty(ControlPosition = new LgxProperty<double>(), nameof(ControlPosition));
			ControlPosition.RequestSetDelegate += UpdateControlPositionAndValue;
			AddProperty(ZeroPosition = new LgxProperty<double>(), nameof(ZeroPosition));
			AddProperty(DisplayString = new LgxProperty<string>(), nameof(DisplayString));
			DisplayString.RequestSetDelegate += UpdateDisplayString;
			AddProperty(DisplayStringUnits = new LgxProperty<string>(), nameof(DisplayStringUnits));
			Law = new LgxProperty<ILaw>();
		}

		public event EventHandler? MinimumChanged;

		protected virtual void OnMinimumChanged()
		{
			MinimumChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler? MaximumChanged;

		protected virtual void OnMaximumChanged()
		{
			MaximumChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler? InputValueChanged;

		protected virtual void OnInputValueChanged()
		{
			InputValueChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler? ControlPositionChanged;

		protected virtual void OnControlPositionChanged()
		{
			ControlPositionChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler? ZeroPositionChanged;

		protected virtual void OnZeroPositionChanged()
		{
			ZeroPositionChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler? LawChanged;

		protected virtual void OnLawChanged()
		{
			LawChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Outside delta mode, a request of 12 is limited to 10, the law turns position 10 into a
		/// value, and InputValue, ControlPosition and Value are all set from that. In delta mode
		/// the argument is a step, and it is added to the running total in m_deltaControlPosition.
		/// </summary>
		protected virtual void UpdateControlPositionAndValue(double newControlPositionOrDelta)
		{
			if (InDeltaMode)
			{
				Value = newControlPositionOrDelta;
				m_deltaControlPosition += newControlPositionOrDelta;
				SetControlPosition(m_deltaControlPosition);
			}
			else
			{
				double newControlPosition = newControlPositionOrDelta.RangeLimit(MinControlPosition, MaxControlPosition);
				double newInputValue = ControlPositionToValue(newControlPosition);
				// Passing false keeps SetInputValue from deriving a position from the value,
				// because the limited position is set directly on the next line.
				SetInputValue(newInputValue, false);
				SetControlPosition(newControlPosition);
				Value = newInputValue;
			}
		}

		protected void UpdateInputValue(double newInputValue)
		{
			double newControlPosition = ValueToControlPosition(newInputValue);
			// In delta mode the step from the running position is passed on, so the position lands
			// on the requested one.
			UpdateControlPositionAndValue(InDeltaMode ? newControlPosition - m_deltaControlPosition : newControlPosition);
		}

		/// <summary>
		/// With no parser registered, an error is logged and nothing changes.
		/// </summary>
		protected void UpdateDisplayString(string newInputValueString)
		{
			if (ParseValueString == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, "UpdateDisplayString called for {0} with {1} but no method registered to do parsing", this, newInputValueString);
				return;
			}

			var doubleResult = ParseValueString(newInputValueString);
			if (doubleResult != null)
			{
				Value = (double)doubleResult;
			}
		}


		/// <summary>
		/// Compares the new position exactly with the stored one, so ControlPositionChanged is
		/// raised only when the position differs.
		/// </summary>
		protected void SetControlPosition(double controlPosition)
		{
			if (controlPosition == ControlPosition.GetValue())
			{
				return;
			}
			ControlPosition.SetValue(controlPosition, true);
			OnControlPositionChanged();
		}

		/// <summary>
		/// By default the position is derived through the law; that path sets ControlPosition
		/// without raising ControlPositionChanged.
		/// </summary>
		protected void SetInputValue(double inputValue, bool updateControlPosition = true)
		{
			InputValue.SetValue(inputValue, true);
			if (updateControlPosition)
			{
				ControlPosition.SetValue(ValueToControlPosition(inputValue), true);
			}
			OnInputValueChanged();
		}

		/// <summary>
		/// When a server value is stored and no input is in progress, the position is recomputed
		/// with the new law so the slider matches it. InputValue itself is not touched.
		/// </summary>
		public void SetLaw(ILaw? value)
		{
			Law.SetValue(value, true);
			if (LatestValueFromServer != null && !IsProcessingInput.GetValue())
			{
				double newValue = (double)LatestValueFromServer;
				if (ServerValueUnclamped)
				{
					// Only when server values may lie outside the range is the value passed
					// through RangeLimit with Minimum and Maximum before it is mapped.
					newValue = newValue.RangeLimit(Minimum.GetValue(), Maximum.GetValue());
				}
				ControlPosition.SetValue(ValueToControlPosition(newValue), true);
			}
			OnLawChanged();
		}

		/// <summary>
		/// Acts only on a real change; leaving the processing state applies the server value that
		/// was held back meanwhile.
		/// </summary>
		public void SetProcessingInputStatus(bool newStatus)
		{
			bool oldStatus = IsProcessingInput.GetValue();
			if (newStatus != oldStatus)
			{
				IsProcessingInput.SetValue(newStatus, true);
				if (newStatus == false)
				{
					TryApplyLatestValueFromServer();
				}
			}
		}

		/// <summary>
		/// Mapping depends entirely on Law; with no law the result is always MinControlPosition.
		/// </summary>
		public double ValueToControlPosition(double value)
		{
			double controlPosition;

			var law = Law.GetValue();
			if (law != null)
			{
				controlPosition = law.FunctionToControl(value);
			}
			else
			{
				controlPosition = MinControlPosition;
				s_trace.TraceEvent(TraceEventType.Error, 0, "ValueToControlPosition called, but Law is null. Returning MinControlPosition");
			}
			return controlPosition;
		}

		public double ControlPositionToValue(double controlPosition)
		{
			double functionValue;

			var law = Law.GetValue();
			if (law != null)
			{
				functionValue = law.ControlToFunction(controlPosition);
			}
			else
			{
				functionValue = Minimum.GetValue();
				s_trace.TraceEvent(TraceEventType.Error, 0, "ControlPositionToValue called, but Law is null. Returning Minimum");
			}

			return functionValue;
		}

		private void SetMinimum(double value)
		{
			Minimum.SetValue(value, true);
			OnMinimumChanged();
		}

		private void SetMaximum(double value)
		{
			Maximum.SetValue(value, true);
			OnMaximumChanged();
		}

		/// <summary>
		/// Minimum is set before Maximum, and zero crossing is recomputed after both. In the
		/// crossing case ZeroPosition depends on Law, so the law should be set first.
		/// </summary>
		public void SetMinimumAndMaximum(double minimum, double maximum)
		{
			SetMinimum(minimum);
			SetMaximum(maximum);
			RefreshZeroCrossingCharacteristics();
		}

		/// <summary>
		/// For example, min 0 and max 100 give no crossing with zero at position 0. Min -50 and max
		/// -1 put zero at position 10. Min -10 and max 10 cross zero, and the law maps 0 to a
		/// position. ZeroPositionChanged is raised on every call.
		/// </summary>
		private void RefreshZeroCrossingCharacteristics()
		{
			double minimum = Minimum.GetValue();
			double maximum = Maximum.GetValue();
			if (minimum >= 0)
			{
				CrossesZero.SetValue(false, true);
				ZeroPosition.SetValue(0d, true);
			}
			else if (maximum <= 0)
			{
				CrossesZero.SetValue(false, true);
				ZeroPosition.SetValue(10d, true);
			}
			else
			{
				CrossesZero.SetValue(true, true);
				ZeroPosition.SetValue(ValueToControlPosition(0), true);
			}
			OnZeroPositionChanged();
		}

		/// <summary>
		/// Store the latest value from the server and update on receipt
		/// set DisplayString,
		/// </summary>
		/// <param name="realValue">to be applied to InputValue and ControlPosition</param>
		/// <param name="displayStringValue">to be applied to DisplayString</param>
		/// <param name="displayStringUnits">to be applied to DisplayStringUnits</param>
		public void StoreLatestValuesFromServer(double realValue, string displayStringValue, string displayStringUnits)
		{
			// Stored even while input is being processed, so that it can be applied once
			// processing ends.
			LatestValueFromServer = realValue;
			DisplayString.SetValue(displayStringValue, true);
			DisplayStringUnits.SetValue(displayStringUnits, true);
			TryApplyLatestValueFromServer();
		}

		/// <summary>
		/// Does nothing while input is processing or before any server value has arrived.
		/// </summary>
		private void TryApplyLatestValueFromServer()
		{
			if (IsProcessingInput.GetValue())
			{
				return;
			}

			var completeValue = LatestValueFromServer;
			if (completeValue == null)
			{
				return;
			}
			// InputValue receives the server value as sent; only the copy used for ControlPosition
			// may be limited.
			SetInputValue((double)completeValue, false);
			var newValue = (double)completeValue;
			if (ServerValueUnclamped)
			{
				newValue = newValue.RangeLimit(Minimum.GetValue(), Maximum.GetValue());
			}
			ControlPosition.SetValue(ValueToControlPosition(newValue), true);
			Display(InputValue.GetValue());
		}

		/// <summary>
		/// The stored value is cleared first so that SetLaw(null) does not try to reposition the
		/// control.
		/// </summary>
		public void Reset()
		{
			LatestValueFromServer = null;
			SetLaw(null);
		}

		public LgxProperty<bool> IsProcessingInput { get; }
		public LgxProperty<double> InputValue { get; }
		public LgxProperty<double> Minimum { get; }
		public LgxProperty<double> Maximum { get; }
		public LgxProperty<double> TravelMultiplier { get; }
		public LgxProperty<bool> InfiniteRotationMode { get; }
		public LgxProperty<bool> CrossesZero { get; }
		private LgxProperty<double> ControlPosition { get; }
		public LgxProperty<double> ZeroPosition { get; }

		private LgxProperty<ILaw?> Law { get; }

		public LgxProperty<string> DisplayString { get; }
		public LgxProperty<string> DisplayStringUnits { get; }

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealValueVM");
		/// <summary>
		/// Running total of control position in delta mode; it starts at 0 and only changes by the
		/// steps added to it.
		/// </summary>
		private double m_deltaControlPosition;
	}
#nullable restore
}
