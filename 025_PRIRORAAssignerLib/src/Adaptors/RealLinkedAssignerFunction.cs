using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
namespace PRIRORA.AssignerLib.Adaptors
{
	/// <summary>
	/// Forwards input to a primary function and drives each linked function by the behaviour set
	/// for it, working from displayed values rather than inputs.
	/// </summary>
	public class RealLinkedAssignerFunction : AssignerFunction
	{
		/// <summary>
		/// Describes how a linked copy of fader should behave, relative to the 'master' fader, when it is moved.
		///
		/// If one of the linked fader targets are within this application, we need to operate on the *display* info of the function or we'll loop endlessly, e.g.
		///
		/// incomingChangeFromHardware -> primaryFunctionDisplay -> linkedCtrlInput() -> linkedCtrlDisplay() -> primaryCtrlInput() -> primaryFunctionDisplay() -> infinite loop!
		/// because the linkedCtrlDisplay gets issued an Input() that causes the primaryFunctionDisplay to be fired again...
		/// </summary>
		public enum LinkBehaviour
		{
			Unchanged,     // Linked fader is set to the same value as the primary fader.
			Delta,         // Linked fader moves by the same amount as the primary fader.
			NegateDelta,     // Linked fader moves by the same amount as the primary fader, IN THE OPPOSITE DIRECTION.
			Factor,        // Linked fader is scaled by the same ratio as the primary fader.
			InvertFactor   // Linked fader is scaled by the inverse of the primary fader's ratio.
		}

		public bool LinkIsActive { get; set; }

		/// <summary>
		/// Input and output are denied until the primary control supplies real prepare data.
		/// </summary>
		private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs()
		{
			InputValid = InputValidity.Deny,
			OutputValid = OutputValidity.Deny,
		};
		private readonly EventAssignerControl m_primaryCtrl;
		private double? m_lastDisplayedPrimaryRealValue;

		private class LinkedCtrlDetails
		{
			public LinkedCtrlDetails( LinkBehaviour linkBehaviour )
			{
				this.LinkBehaviour = linkBehaviour;
			}

			public LinkBehaviour LinkBehaviour { get; }

			public bool IsOutputValid { get; set; }
			public double? LastDisplayedRealValue { get; set; }
		}

		private readonly Dictionary<EventAssignerControl, LinkedCtrlDetails> m_linkedCtrls;


		private static ControlId MakeAdaptorControlId( FunctionId assignedFunctionId, bool isPrimaryFunction )
		{
			// Primary controls get "Primary" in the name; linked controls get an empty marker
			// instead.
			return new ControlId( assignedFunctionId.Name + ".RealLinkedAdaptor." + (isPrimaryFunction ? "Primary" : "") + "Ctrl", assignedFunctionId.Regularity, assignedFunctionId.Regular, assignedFunctionId.Index );
		}
		
		public RealLinkedAssignerFunction( string name, AssignerRegularity regularity, int regular, int index, FunctionId primaryFunctionId, Dictionary<FunctionId, LinkBehaviour> linkedFunctions )
			: base( name, regularity, regular, index, s_defaultPrepareData.DisplayAs )
		{
			PriroraAssert.Assert( linkedFunctions != null );
			LinkIsActive = true;

			m_primaryCtrl = new EventAssignerControl( MakeAdaptorControlId( primaryFunctionId, true ) );
			m_primaryCtrl.PrepareChanged += PrimaryCtrl_PrepareChanged;
			m_primaryCtrl.DisplayChanged += PrimaryCtrl_DisplayChanged;
			Assigner.TheAssigner.AssignById( m_primaryCtrl, primaryFunctionId );


			// Each linked function gets its own new control, so control keys are unique even if
			// function ids repeat.
			m_linkedCtrls = linkedFunctions.ToDictionary( kv => new EventAssignerControl( MakeAdaptorControlId( kv.Key, false ) ), kv => new LinkedCtrlDetails( kv.Value ) );

			// Target controls shouldn't be live anywhere else, otherwise the double-sending would cause another infinite feedback loop!
			foreach (var p in m_linkedCtrls.Keys.Zip( linkedFunctions.Keys, ( ctrl, fn ) => new { ctrl, fn }))
			{
				p.ctrl.PrepareChanged += LinkedCtrl_PrepareChanged;
				p.ctrl.DisplayChanged += LinkedCtrl_DisplayChanged;
				Assigner.TheAssigner.AssignById( p.ctrl, p.fn );
			}
		}



		public RealLinkedAssignerFunction( string name, AssignerRegularity regularity, int regular, int index, FunctionId primaryFunctionId, FunctionId linkedFunctionId, LinkBehaviour linkedBehaviour )
			: this( name, regularity, regular, index, primaryFunctionId, new Dictionary<FunctionId, LinkBehaviour> { { linkedFunctionId, linkedBehaviour } } )
		{
		}


		protected override void CollatePrepareData()
		{
			if (PrepareData == null)
			{
				PrepareData = s_defaultPrepareData;
			}
		}

		private bool PrimaryFunctionIsOutputValid()
		{
			return PrepareData?.OutputValid == OutputValidity.Allow;
		}

		private void PrimaryCtrl_PrepareChanged( object sender, PrepareEventArgs e )
		{
			PrepareData = e;
			if (!PrimaryFunctionIsOutputValid())
			{
				// A stale primary value must not be used for delta or factor maths once output
				// becomes invalid.
				m_lastDisplayedPrimaryRealValue = null;
			}
			PrepareAllControls( AssignableFunction.PrepareDisplayAction.DontCallDisplay );
		}

		private void PrimaryCtrl_DisplayChanged( object sender, ValueEventArgs e )
		{
			if (PrimaryFunctionIsOutputValid()
				&& e is RealValueEventArgs realValueEventArgs)
			{
				m_lastDisplayedPrimaryRealValue = realValueEventArgs.RealValue;
			}

			SendToDisplays( e );
		}

		private void LinkedCtrl_PrepareChanged( object sender, PrepareEventArgs e )
		{
			if (sender is EventAssignerControl fda && m_linkedCtrls.TryGetValue( fda, out var linkedCtrlDetails ))
			{
				linkedCtrlDetails.IsOutputValid = (e.OutputValid == OutputValidity.Allow);
				// Clearing the value stops relative behaviours from sending to this linked
				// function until it displays a valid value again.
				if (!linkedCtrlDetails.IsOutputValid)
				{
					linkedCtrlDetails.LastDisplayedRealValue = null;
				}
			}
		}

		private void LinkedCtrl_DisplayChanged( object sender, ValueEventArgs e )
		{
			if (sender is EventAssignerControl fda
				&& e is RealValueEventArgs editedFdaValueEventArgs
				&& m_linkedCtrls.TryGetValue( fda, out var linkedCtrlDetails )
				&& linkedCtrlDetails.IsOutputValid )
			{
				linkedCtrlDetails.LastDisplayedRealValue = editedFdaValueEventArgs.RealValue;
			}
		}

		protected internal override void Input( ValueEventArgs e )
		{
			if (LinkIsActive)
			{
				if (e is RealValueEventArgs realValueEventArgs)
				{
					var primarySendValue = realValueEventArgs.RealValue;

					foreach (var p in m_linkedCtrls)
					{
						var linkedCtrl = p.Key;
						var linkedCtrlDetails = p.Value;

						double? valueToSend = null;

						if (linkedCtrlDetails.LinkBehaviour == LinkBehaviour.Unchanged)
						{
							valueToSend = primarySendValue;
						}
						else if (m_lastDisplayedPrimaryRealValue.HasValue)
						{
							valueToSend = linkedCtrlDetails.LastDisplayedRealValue;

							if (valueToSend.HasValue)
							{
								switch (linkedCtrlDetails.LinkBehaviour)
								{
									case LinkBehaviour.Delta:
										// Example: primary shown at 2.0 and moved to 5.0, with the
										// linked fader at 1.0, gives 1.0 + 3.0 = 4.0.
										valueToSend = valueToSend + (primarySendValue - m_lastDisplayedPrimaryRealValue);
										break;

									case LinkBehaviour.NegateDelta:
										valueToSend = valueToSend - (primarySendValue - m_lastDisplayedPrimaryRealValue);
										break;

									case LinkBehaviour.Factor:
										// A zero primary value would divide by zero, so the linked
										// value is re-sent unscaled. Example: 2.0 to 4.0 with the
										// link at 3.0 gives 6.0.
										if (!m_lastDisplayedPrimaryRealValue.Equals( 0.0 ))
										{
											valueToSend = valueToSend * (primarySendValue / m_lastDisplayedPrimaryRealValue);
										}

										break;

									case LinkBehaviour.InvertFactor:
										if (!primarySendValue.Equals( 0.0 ))
										{
											// Example: primary 2.0 to 4.0 with the link at 6.0
											// gives 6.0 * 0.5 = 3.0.
											valueToSend = valueToSend * (m_lastDisplayedPrimaryRealValue / primarySendValue);
										}

										break;
								}
							}
						}

						// Values equal to what the linked function already shows are not sent,
						// which also suppresses unchanged results from a zero guard.
						if (valueToSend.HasValue && !valueToSend.Equals( linkedCtrlDetails.LastDisplayedRealValue ))
						{
							linkedCtrl.Send( new RealValueEventArgs( valueToSend.Value ) );
						}
					}
				}
			}

			// The primary always receives the input, even when the link is inactive or the value
			// is not real.
			m_primaryCtrl.Send( e );
		}
	}
}
