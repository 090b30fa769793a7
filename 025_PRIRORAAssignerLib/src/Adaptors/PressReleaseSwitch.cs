/*
 * Turns each press arriving at a new adaptor function into a full press-then-release on an
 * existing function. The constructor creates a private control, assigned to the original function,
 * and a private adaptor function that reuses the original's regularity, regular and index under a
 * new name. Switch input reaching the adaptor function is rewritten and sent through the control.
 * Prepare data and LED values coming back from the original travel the other way, through the
 * control to the adaptor function.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
namespace PRIRORA.AssignerLib.Adaptors
{
	public class PressReleaseSwitch
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "PressReleaseSwitch" );
		private static readonly string[] s_defaultLegends = { "----" };


		/// <summary>
		/// PassLegendsThrough is true only when no legends are given. In that case the adaptor
		/// function shows the placeholder legends, and the flag is handed to the prepare relay
		/// below.
		/// </summary>
		public PressReleaseSwitch( FunctionId originalFunctionId, string pressReleaseSwitchFunctionName, string[] releaseSwitchFunctionLegends = null )
		{
			PassLegendsThrough = (releaseSwitchFunctionLegends == null);
			string[] releaseLegendsToUse = releaseSwitchFunctionLegends ?? s_defaultLegends;

			m_switchControl = new PressReleaseSwitchControl( pressReleaseSwitchFunctionName + "PressReleaseSwitchControl",
				originalFunctionId.Regularity,
				originalFunctionId.Regular,
				originalFunctionId.Index, this );

			m_pressReleaseSwitchFunction = new PressReleaseSwitchFunction( pressReleaseSwitchFunctionName,
				originalFunctionId.Regularity,
				originalFunctionId.Regular,
				originalFunctionId.Index, this, releaseLegendsToUse );

			// Both objects exist before the control is assigned, because its Prepare and Display
			// handlers reach through the adaptor to the adaptor function.
			Assigner.TheAssigner.AssignById( m_switchControl, originalFunctionId );
		}

		public bool PassLegendsThrough { get; }

		private readonly PressReleaseSwitchControl m_switchControl;
		private readonly PressReleaseSwitchFunction m_pressReleaseSwitchFunction;


		protected void ControlDisplayValueChanged( LedValueEventArgs ledValueEventArgs )
		{
			m_pressReleaseSwitchFunction.SendToDisplays( ledValueEventArgs );
		}

		private class PressReleaseSwitchControl : AssignerControl
		{
			public PressReleaseSwitchControl( string name, AssignerRegularity regularity, int regular, int index, PressReleaseSwitch adaptor )
				: base( name, regularity, regular, index )
			{
				m_adaptor = adaptor;
			}


			public override void Display( ValueEventArgs e )
			{
				// Only LED values are forwarded to the adaptor function's displays; any other
				// value type is logged as an error and dropped.
				if (e is LedValueEventArgs ledValueEventArgs)
				{
					m_adaptor.ControlDisplayValueChanged( ledValueEventArgs );
				}
				else
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, "PressReleaseSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof( LedValueEventArgs ) );
				}
			}

			public override void Prepare( PrepareEventArgs e )
			{
				// The prepare data from the original function is relayed to the adaptor function.
				HelperFunctions.PassOnPrepareData( e, m_adaptor.m_pressReleaseSwitchFunction, m_adaptor.PassLegendsThrough );
			}

			private readonly PressReleaseSwitch m_adaptor;
		}

		private class PressReleaseSwitchFunction : AssignerFunction
		{
			public PressReleaseSwitchFunction( string name, AssignerRegularity regularity, int regular, int index, PressReleaseSwitch adaptor, string[] legends )
				: base( name, regularity, regular, index, DisplayAs.Switch )
			{
				m_adaptor = adaptor;
				AddLegends( legends );
			}

			protected internal override void Input( ValueEventArgs e )
			{
				if (e is SwitchValueEventArgs switchValueEventArgs)
				{
					if (switchValueEventArgs.SwitchValue == SwitchEventType.Press)
					{
						// A press is followed at once by a release, so the original function sees
						// a complete press for every Press input.
						SendToControl( switchValueEventArgs );
						SendToControl( new SwitchValueEventArgs( SwitchEventType.Release, switchValueEventArgs.SurfaceId ) );
					}
					else if (switchValueEventArgs.SwitchValue == SwitchEventType.Release)
					{
						// Each press has already sent a release, so the last value sent is Release
						// and the release that follows is dropped. A release that comes after any
						// other value is still sent.
						if (m_lastSentSwitchValue != SwitchEventType.Release)
						{
							SendToControl( switchValueEventArgs );
						}
					}
					else
					{
						// Someone (or something) is trying to set this state directly, so allow them
						SendToControl( switchValueEventArgs );
					}
				}
				else
				{
					s_trace.TraceEvent( TraceEventType.Error, 0, "PressReleaseSwitch.Function.Input() called, but value isn't SwitchValueEventArgs" );
				}
			}


			private void SendToControl( SwitchValueEventArgs switchValueEventArgs )
			{
				s_trace.TraceEvent( TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchValueEventArgs.SwitchValue );
				// Recorded for the duplicate-release check in Input.
				m_lastSentSwitchValue = switchValueEventArgs.SwitchValue;
				m_adaptor.m_switchControl.Send( switchValueEventArgs );
			}
			private readonly PressReleaseSwitch m_adaptor;
			private SwitchEventType m_lastSentSwitchValue;
		}
	}
}
