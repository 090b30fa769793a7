/*
 * Lights a read-only LED function whenever a watched real-valued function sits at its null point,
 * as judged by a callback that the caller supplies. An event control receives the real function's
 * prepare and display data. Prepare data is relayed to the LED function and cached. Each display
 * value is then passed to the callback with that cached prepare data, and the result picks the on
 * or off LED value. In the name-based constructor, the LED function shares regularity, regular and
 * index with the real function.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
namespace PRIRORA.AssignerLib.Adaptors
{
	public class RealToNullValueLed
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof( RealToNullValueLed ), SourceLevels.Warning );


		public FunctionId LedFunctionId => m_ledFunction.Id;
		public ControlId ControlId => m_realControl.Id;


		public RealToNullValueLed( ValueIsAtNullPointDelegate valueIsAtNullPointDelegate, string realFunctionName, AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex, string ledFunctionName, string[] ledFunctionLegends,
			LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null )
			: this( valueIsAtNullPointDelegate, new FunctionId( realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex ), new FunctionId( ledFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex ), ledFunctionLegends, onLedValue, offLedValue )
		{
		}

		public RealToNullValueLed( ValueIsAtNullPointDelegate valueIsAtNullPointDelegate, FunctionId realFunctionId, FunctionId ledFunctionId, string[] ledFunctionLegends,
			LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null )
			: this( valueIsAtNullPointDelegate, new ControlId( ledFunctionId.Name + "RealToLedCon", ledFunctionId.Regularity, ledFunctionId.Regular, ledFunctionId.Index ), ledFunctionId, ledFunctionLegends, onLedValue, offLedValue )
		{
			// The control id is built from the LED function name plus a fixed suffix, and the
			// control is assigned to the real function here. The constructor taking a ControlId
			// leaves that assignment to the caller.
			Assigner.TheAssigner.AssignById( m_realControl, realFunctionId );
		}


		public RealToNullValueLed( ValueIsAtNullPointDelegate valueIsAtNullPointDelegate, ControlId realControlId, FunctionId ledFunctionId, string[] ledFunctionLegends,
			LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null )
		{
			m_valueIsAtNullPointCallback = valueIsAtNullPointDelegate;
			// Passing null for either value gives the standard on or off LED value.
			m_onLedValue = onLedValue ?? LedValueEventArgs.On;
			m_offLedValue = offLedValue ?? LedValueEventArgs.Off;

			m_ledFunction = new ReadonlyLedAssignerFunction( ledFunctionId, LedStatus.On, ledFunctionLegends );

			m_realControl = new EventAssignerControl( realControlId );
			m_realControl.PrepareChanged += HandlePrepareData;
			m_realControl.DisplayChanged += HandleDisplayData;
		}

		public delegate bool ValueIsAtNullPointDelegate(PrepareEventArgs prepareArgs, ValueEventArgs valueArgs);
		private readonly ReadonlyLedAssignerFunction m_ledFunction;
		private readonly EventAssignerControl m_realControl;
		private readonly LedValueEventArgs m_onLedValue;
		private readonly LedValueEventArgs m_offLedValue;
		private PrepareEventArgs m_lastReceivedPrepareEventArgs;

		private readonly ValueIsAtNullPointDelegate m_valueIsAtNullPointCallback;

		private void HandlePrepareData( object sender, PrepareEventArgs prepareArgs )
		{
			// We cache last-recieved prepare data
			HelperFunctions.PassOnPrepareData( prepareArgs, m_ledFunction, false, true, true, false );
			// Cached for HandleDisplayData, which needs prepare data alongside each value it
			// judges.
			m_lastReceivedPrepareEventArgs = prepareArgs;
			// When the real function's output is not allowed, the LED is switched off at once
			// rather than waiting for a display value.
			if (prepareArgs.OutputValid != OutputValidity.Allow)
			{
				m_ledFunction.SendLedValueToDisplays( m_offLedValue );
			}
		}


		private void HandleDisplayData( object sender, ValueEventArgs valueArgs )
		{
			bool lit;

			var prepareArgs = m_lastReceivedPrepareEventArgs;
			// A display that arrives before any prepare data cannot be judged, so it is logged and
			// the LED is shown off.
			if (prepareArgs == null)
			{
				s_trace.TraceEvent( TraceEventType.Error, "Display called, but no prepare data available" );
				lit = false;
			}
			else
			{
				lit = m_valueIsAtNullPointCallback.Invoke( prepareArgs, valueArgs );
			}

			m_ledFunction.SendLedValueToDisplays( lit ? m_onLedValue : m_offLedValue );
		}
	}
}
