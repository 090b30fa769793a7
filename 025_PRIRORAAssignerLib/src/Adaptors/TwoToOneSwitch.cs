using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Class that will take one of two switches to control a new one which is passed to
    /// a third changeover switch.
    /// 
    /// The changeover switch's setting is used to define the state of the combined function.
    /// In this way, a third adaptor can alter the active state for the combined function.
    /// </summary>
	public class TwoToOneSwitch : TwoToOneSwitchBase
    {
        /// <summary>
        /// Class that uses two existing switches (ON and OFF) to create another switch and an adjustable
        /// function, set by a separate changeover switch.
        /// 
        /// The changeover switch must have an outputGet and supply Led signals
        /// to determine which of the ON/OFF switches will operate the active switch.
        /// </summary>
        /// <param name="offOriginalFunctionId">Function to use for the OFF switch (regulars etc. will be applied to this switch too)</param>
        /// <param name="onOriginalFunctionId">Function to use for the ON switch (regulars etc. will be applied to this switch too)</param>
        /// <param name="combinedFunctionId">Function to use for the combined switch</param>
        /// <param name="changeoverFunctionId">Function to use for the changeover switch to control which function the switch affects.</param>
		public TwoToOneSwitch(FunctionId offOriginalFunctionId, FunctionId onOriginalFunctionId, 
						FunctionId combinedFunctionId,
			            FunctionId changeoverFunctionId,
			            string[] combinedFunctionLegends = null,
                        FunctionType? pullLegendsFrom = null,
                        FunctionType? pullColourFrom = null,
                        FunctionType? lockInputTo = null,
                        FunctionType? lockOutputFrom = null
                        )
        :this (offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, changeoverFunctionId, combinedFunctionLegends, pullLegendsFrom, pullColourFrom, lockInputTo, lockOutputFrom, false)
        {
        }

        /// <summary>
        /// Class that uses two existing switches (ON and OFF) to create another switch and an adjustable
        /// function, set by a separate changeover switch.
        /// 
        /// The changeover switch must have an outputGet and supply Led signals
        /// to determine which of the ON/OFF switches will operate the active switch.
        /// </summary>
        /// <param name="offOriginalFunctionId">Function to use for the OFF switch (regulars etc. will be applied to this switch too)</param>
        /// <param name="onOriginalFunctionId">Function to use for the ON switch (regulars etc. will be applied to this switch too)</param>
        /// <param name="combinedFunctionId">Function to use for the combined switch</param>
        /// <param name="changeoverFunctionId">Function to use for the changeover switch to control which function the switch affects.</param>
        /// <param name="mapSwitchOnOffToLockedOutput">
        /// If true, pressing the combined function directly will alter the state of the locked function
        /// </param>
		private TwoToOneSwitch(FunctionId offOriginalFunctionId, FunctionId onOriginalFunctionId,
						FunctionId combinedFunctionId,
						      FunctionId changeoverFunctionId,
						      string[] combinedFunctionLegends = null,
						      FunctionType? pullLegendsFrom = null,
						      FunctionType? pullColourFrom = null,
						      FunctionType? lockInputTo = null,
						      FunctionType? lockOutputFrom = null,
						      bool mapSwitchOnOffToLockedOutput = false
						      )
		    : base (offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, combinedFunctionLegends, pullLegendsFrom, pullColourFrom, lockInputTo, lockOutputFrom, mapSwitchOnOffToLockedOutput)
		{
		    // The changeover control takes the combined function's name and indices, and its own
		    // assignment is what connects it to the changeover function.
		    var changeoverControl = new TwoToOneSwitchChangeoverControl(combinedFunctionId.Name + ".TwoToOneSwitch.ChangeoverControl", combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, this);
		    Assigner.TheAssigner.AssignById(changeoverControl, changeoverFunctionId);
		}

        /// <summary>
        /// Sets active function based on the changeover switch state
        /// </summary>
	    private void ChangeoverControlDisplayValueChanged(bool changeoverFunctionOn)
	    {
	        // True makes the base class pick the function selected when the changeover LED is not
	        // on.
	        SetActiveFunction(changeoverFunctionOn);
	    }

        #region control class

        /// <summary>
        /// Interamidiary control class to allow for use of multiple controls so that the input from the changeover switch can
        /// be handled specifically.
        /// </summary>
	    private class TwoToOneSwitchChangeoverControl : AssignerControl
	    {
	        private readonly TwoToOneSwitch m_adaptor;
	        private PrepareEventArgs m_prepareData;

	        public TwoToOneSwitchChangeoverControl(string name, AssignerRegularity regularity, int regular, int index, TwoToOneSwitch adaptor) :base (name, regularity, regular, index)
	        {
	            // save as memebers
	            m_adaptor = adaptor;
	        }
//=================================================================================
	        public override void Display(ValueEventArgs e)
	        {
	            // decide which button srceen to light up on the changover control and update associated UID's on combined screen
	            // only select switch ON screens if the output is valid

	            if (m_prepareData != null && m_prepareData.OutputValid == OutputValidity.Valid)
	            {
	                if (!(e is LedValueEventArgs le))
	                {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchChangeoverControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
                        return;
                    }

	                // The mapping is inverted: an LED that is on gives false and any other LED
	                // status gives true.
	                m_adaptor.ChangeoverControlDisplayValueChanged(le.LedStatus != LedStatus.LedOn);
	            }
	            else
	            {
	                // no output data available - there will be no Led message for this data type so update combined with basic settings
                    m_adaptor.ChangeoverControlDisplayValueChanged(false);
                }
	        }
//=================================================================================
	        public override void Prepare(PrepareEventArgs e)
	        {
	            // Wrong display types are logged but still stored, so Display may then log a type
	            // error for each message.
	            if (e.DisplayAs != DisplayAs.Led)
	            {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchChangeoverControl received Prepare with DisplayAs {0}", e.DisplayAs);
	            }

	            m_prepareData = e;
	        }
	    }
        #endregion control class
	}

}
