/*
 * Republishes the LED feedback of an existing switch function through a new LED-only function. The
 * constructor builds a private control with the original function's regularity, regular and index,
 * plus a new function named ledFunctionName, and then assigns the control to the original function
 * id. Prepare data reaching the control is handed on to the LED function. Display values arriving
 * as LedValueEventArgs go through ControlDisplayValueChanged to the LED function's displays. Any
 * input sent to the LED function is discarded and traced as an error.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class SwitchToLed
	{
//lib============================================================================
		public bool PassLegendsThrough { get; }
	    public AssignerFunction LedFunction => m_ledFunction;
	    public FunctionId LedFunctionId => m_ledFunction.Id;

        public SwitchToLed(FunctionId originalFunctionId, string ledFunctionName, string[] ledFunctionLegends = null)
		{
			// assign incoming functionID to the control
			Assigner assigner = Assigner.TheAssigner;

            // True only when the caller gives no legends. The flag goes to PassOnPrepareData in
            // Prepare, and the default legend is used just to build the function.
            PassLegendsThrough = (null == ledFunctionLegends);
            string[] legendsToUse = ledFunctionLegends ?? s_defaultLegends;

		    // The control name comes from the new function's name, so an LED function called "X"
		    // gives a control named "X.SwitchControl".
		    string buttonControlName = ledFunctionName + ".SwitchControl";

            m_switchControl = new SwitchToLedControl(buttonControlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);

			m_ledFunction = new SwitchToLedFunction(ledFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, legendsToUse);

			// Assignment comes last, after m_ledFunction is set, so any Prepare or Display that
			// reaches the control can already use the LED function.
			assigner.AssignById(m_switchControl, originalFunctionId);
		}
	    
	    public SwitchToLed(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string ledFunctionName, string[] ledFunctionLegends = null)
	        : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), ledFunctionName, ledFunctionLegends)
	    {

	    }
		
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Forwards the value unchanged, so the LED function shows the same LED state that the
            // original function sent.
            m_ledFunction.SendToDisplays(ledValueEventArgs);
        }           
	    
	    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchToLed");

        private static readonly string[] s_defaultLegends = { "----" };
        

        //=================================================================================
//=================================================================================
		private class SwitchToLedControl : AssignerControl
		{

			public SwitchToLedControl(string name, AssignerRegularity regularity, int regular, int index, SwitchToLed adaptor) : base(name, regularity, regular, index)
		    {
				// save as memebers
				m_adaptor = adaptor;
			}
//=================================================================================
			public override void Prepare(PrepareEventArgs e)
			{
				// pass incoming legends, etc. but override display method and outputValidity, display units;
				HelperFunctions.PassOnPrepareData(e, m_adaptor.m_ledFunction, m_adaptor.PassLegendsThrough, true, true);

                // don't update the colour until the display function is received, because we want the LED value
			    // but in this case the LED function comes after the switch control but we'd rather it was before
			    
			}
//=================================================================================
			public override void Display(ValueEventArgs e)
			{
				// Only LED values can be forwarded. Any other value type is traced as an error and
				// dropped without reaching the LED function.
				LedValueEventArgs le = e as LedValueEventArgs;
				
				if (le == null)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "SwitchToLedControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
					return;
				}

				m_adaptor.ControlDisplayValueChanged(le);
			}

			private readonly SwitchToLed m_adaptor;
		}
//=================================================================================
		private class SwitchToLedFunction : AssignerFunction
		{
			public SwitchToLedFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends)
                : base(name, regularity, regular, index, DisplayAs.Led, null, InputValidity.Ignored)
			{
				// The legends are either the caller's or the single default "----" entry.
				AddLegends(legends);
			}
//=================================================================================
			// handle input
			protected internal override void Input(ValueEventArgs e)
			{
				// ignore
			    s_trace.TraceEvent(TraceEventType.Error, "LED Function received input");
			}
//=================================================================================
 
		}
//lib=============================================================================


        // data members
		
		private readonly SwitchToLedControl m_switchControl;
		private readonly SwitchToLedFunction m_ledFunction;



	}
}
