/*
 * Turns one or two existing switch functions, up and down, into a new scroll function. Scroll
 * input on that function becomes on/off toggle pairs, sent through a private control assigned to
 * the switch for that direction. Each switch control keeps its last prepare data and calls
 * UpdateScrollFunctionPrepareData. That method makes the scroll input Valid while either switch
 * reports valid input, can copy the switch's base colour, and asks the function to prepare again.
 * Either id may be null, but at least one must be given: the scroll function takes its regularity,
 * regular and index from the up id, or from the down id when up is absent.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class SwitchesToScroll
	{
//lib==============================================================================
	    public AssignerFunction ScrollAssignerFunction => m_scrollFunction;
	    public FunctionId ScrollFunctionId => m_scrollFunction.Id;

	    public SwitchesToScroll(FunctionId upOriginalSwitchFunctionId, FunctionId downOriginalSwitchFunctionId, string scrollFunctionName, string[] scrollFunctionLegends, LedColourType? baseColour = null, ulong scrollRateLimitThresholdMs = 0)
		{

			// save as memebers
			if (upOriginalSwitchFunctionId != null)
			{
				m_upSwitchControl = new SwitchControl(scrollFunctionName + ".UpSwitchControl", upOriginalSwitchFunctionId.Regularity, upOriginalSwitchFunctionId.Regular, upOriginalSwitchFunctionId.Index, this);
			}

			if (downOriginalSwitchFunctionId != null)
			{
				m_downSwitchControl = new SwitchControl(scrollFunctionName + ".DownSwitchControl", downOriginalSwitchFunctionId.Regularity, downOriginalSwitchFunctionId.Regular, downOriginalSwitchFunctionId.Index, this);
			}

			// With no explicit colour, the up control (or the down control if there is no up)
			// becomes the colour source, and its Prepare supplies the base colour. An explicit
			// colour leaves this null, so no switch overrides it.
			UseBaseColourFrom = baseColour == null ? (upOriginalSwitchFunctionId != null ? m_upSwitchControl : m_downSwitchControl) : null;

			// create and give data to scroller
			FunctionId idToUse = upOriginalSwitchFunctionId ?? downOriginalSwitchFunctionId;
			// When no colour is given, GetValueOrDefault gives the default LedColourType until the
			// source switch sends prepare data.
			m_scrollFunction = new ScrollFunction(scrollFunctionName, idToUse.Regularity, idToUse.Regular, idToUse.Index, this, scrollFunctionLegends, baseColour.GetValueOrDefault(), scrollRateLimitThresholdMs);

			// Runs before the switches are assigned, while neither control has prepare data. The
			// scroll function therefore starts with input Ignored, not the Valid given to its base
			// constructor.
			UpdateScrollFunctionPrepareData(null);

			// assign the items
			Assigner assigner = Assigner.TheAssigner;

			if (upOriginalSwitchFunctionId != null)
			{
				assigner.AssignById(m_upSwitchControl, upOriginalSwitchFunctionId);
			}

			if (downOriginalSwitchFunctionId != null)
			{
				assigner.AssignById(m_downSwitchControl, downOriginalSwitchFunctionId);
			}
		}
//=================================================================================
	    public void UpdateScrollFunctionPrepareData(LedColourType? baseColour = null)
		{
		    if (baseColour != null)
		    {
                m_scrollFunction.SetBaseColour((LedColourType)baseColour);
            }
            
		    // A missing control counts as not valid. For example, up Valid with down null gives
		    // true, and both without prepare data gives false.
		    bool switchesOk = (m_upSwitchControl?.SwitchInputValid ?? false) || (m_downSwitchControl?.SwitchInputValid ?? false);

            m_scrollFunction.SetInputValidity(switchesOk ? InputValidity.Valid : InputValidity.Ignored);
            
		    m_scrollFunction.PrepareAgain();
		}
//=================================================================================
	    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchesToScroll");

	    protected class SwitchControl : AssignerControl
        {
            public bool SwitchInputValid
            {
                get
                {
                    // The field is read once into a local, so the null check and the InputValid
                    // read use the same instance.
                    PrepareEventArgs lpd = m_lastPrepareData;
                    return lpd != null && lpd.InputValid == InputValidity.Valid;
                }
            }

            /// <summary>
            /// Falls back to the default colour until a prepare has been received.
            /// </summary>
            public LedColourType SwitchBaseColour => m_lastPrepareData?.BaseColour ?? default(LedColourType);

            private SwitchesToScroll m_adaptor;
		    private PrepareEventArgs m_lastPrepareData;

		    public SwitchControl(string name, AssignerRegularity regularity, int regular, int index, SwitchesToScroll adaptor) :base (name, regularity, regular, index)
		    {
		    	// save as memebers
		    	m_adaptor = adaptor;
		    }
//=================================================================================
		    public override void Display(ValueEventArgs e)
            {
            }
//=================================================================================
            public override void Prepare(PrepareEventArgs e)
            {
				// Stored first, so SwitchInputValid reflects this prepare when the scroll
				// function's validity is recomputed just below.
				m_lastPrepareData = e;

				// pass on prepare data to Scrolling function if it is this switch we are using 
				m_adaptor.UpdateScrollFunctionPrepareData(m_adaptor.UseBaseColourFrom == this ? (LedColourType?)e.BaseColour : null);
			}
//=================================================================================
			public void TriggerScrollAction(short surfaceId)
			{
				// One scroll step is sent as an OnModeToggle followed by an OffModeToggle, both
				// carrying the scrolling surface's id.
				SwitchValueEventArgs sve = new SwitchValueEventArgs(SwitchEventType.OnModeToggle, surfaceId);
				Send(sve);
			    sve = new SwitchValueEventArgs(SwitchEventType.OffModeToggle, surfaceId);
			    Send(sve);
			}

        }
//=================================================================================
	    protected class ScrollFunction : AssignerFunction
	    {
	        public ScrollFunction(string name, AssignerRegularity regularity, int regular, int index, SwitchesToScroll adaptor, string[] legends, LedColourType initialBaseColour, ulong switchPressLimitThresholdMs)
	            : base(name, regularity, regular, index, DisplayAs.Scroll, null, InputValidity.Valid, OutputValidity.Ignored, DisplayUnits.None, initialBaseColour, true)
	        {
	            // save as memebers
	            m_adaptor = adaptor;
                AddLegends(legends);
                // A zero threshold turns rate limiting off, so every step of a scroll value is
                // sent.
                if (switchPressLimitThresholdMs > 0ul)
                {
                    m_useRateLimiting = true;
                    m_newInputThresholdMs = switchPressLimitThresholdMs;
                }
            }

	        protected internal override void Input(ValueEventArgs e)
	        {
	            if (e is ScrollValueEventArgs sv)
	            {
	                int multiple = sv.ScrollValue;
	                int absRot = Math.Abs(multiple);
                    // The sign picks the direction: positive values use the up switch, while zero
                    // and negative values use the down switch.
                    SwitchControl sctu = multiple > 0 ? m_adaptor.m_upSwitchControl : m_adaptor.m_downSwitchControl;

                    // A scroll toward a direction with no switch is ignored.
                    if (sctu != null)
		            {
		                if (m_useRateLimiting)
		                {
		                    ulong timeTicksNow = EnvironmentEx.TickCount64;

                            // Allows at most one step per threshold, whatever the size of the
                            // scroll. For example, with a 200 ms threshold and the last step at
                            // 1000, a scroll at 1150 is dropped and one at 1250 sends one step.
                            // Since m_lastScrollTicks starts at zero, the first scroll passes once
                            // the tick count exceeds the threshold.
                            if (timeTicksNow - m_lastScrollTicks > m_newInputThresholdMs)
                            {
                                sctu.TriggerScrollAction(sv.SurfaceId);
                                m_lastScrollTicks = timeTicksNow;
                            }
		                }
		                else
		                {
		                    // Without limiting, each unit of rotation sends one step. For example,
		                    // a ScrollValue of -3 sends three toggle pairs through the down
		                    // switch.
		                    for (int i = 0; i < absRot; i++)
		                    {
                                sctu.TriggerScrollAction(sv.SurfaceId);
                            }
		                }
		            }
		        }
	            else if (!(e is TouchValueEventArgs))
	            {
	                // Touch values are ignored without a trace. Any other type, or null, is traced
	                // as an error.
	                s_trace.TraceEvent(TraceEventType.Error, "ScrollFunction.Input requires scroll value but got " + e?.GetType());
	            }
	        }

		    protected override void CollatePrepareData()
		    {
                // The existing prepare object is replaced only when it is not already scroll
                // prepare data, so scroll data that was collated earlier is kept.
                if (!(PrepareData is ScrollPrepareEventArgs))
		        {
                    PrepareData = new ScrollPrepareEventArgs();
                }
		        base.CollatePrepareData();
		    }
//=================================================================================
            // data members
		    private readonly SwitchesToScroll m_adaptor;
	        private readonly ulong m_newInputThresholdMs;
	        private ulong m_lastScrollTicks;
	        private readonly bool m_useRateLimiting;

	    }
//=================================================================================
        // data members
        private SwitchesToScroll.SwitchControl UseBaseColourFrom { get; }
        private readonly SwitchControl m_upSwitchControl;
		private readonly SwitchControl m_downSwitchControl;
	    private readonly ScrollFunction m_scrollFunction;
    }
}
