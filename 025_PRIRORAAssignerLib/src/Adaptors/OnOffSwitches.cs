using System;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors {
    /// <summary>
    /// Splits one toggling function into two virtual functions. The "on" one only ever switches the
    /// original on, the "off" one only switches it off, and each lights according to the original's
    /// state.
    /// </summary>
    public class OnOffSwitches {
        private readonly OnOffSwitchesControl m_switchControl;
        private LedValueEventArgs m_lastLedValue = null!;

        public AssignerFunction OnSwitchFunction { get; }

        public AssignerFunction OffSwitchFunction { get; }

        private bool PassBaseColourThroughToOnSwitch { get; }
        private bool PassBaseColourThroughToOffSwitch { get; }

        private bool CreateOnSwitchLegends { get;}
        private bool CreateOffSwitchLegends { get;}

        /// <summary>
        /// With no display value received yet, the original counts as off. The off switch then
        /// lights and the on switch stays dark.
        /// </summary>
        private bool OriginalFunctionIsOn => m_lastLedValue != null && (m_lastLedValue.LedStatus != LedStatus.Off);

        public OnOffSwitches( string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string onSwitchFunctionName, string offSwitchFunctionName,
                              string[] onSwitchFunctionLegends = null, string[] offSwitchFunctionLegends = null, LedColourType onSwitchBaseColour = LedColourType.None, LedColourType offSwitchBaseColour = LedColourType.None) :
            this( new FunctionId( originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), onSwitchFunctionName, offSwitchFunctionName,
                  onSwitchFunctionLegends, offSwitchFunctionLegends, onSwitchBaseColour, offSwitchBaseColour ) {
        }

        /// <summary>
        /// Both virtual functions share the original's regularity, regular and index. The control's
        /// name is built from the on-switch name only.
        /// </summary>
        public OnOffSwitches(FunctionId originalFunctionId, string onSwitchFunctionName, string offSwitchFunctionName, string[] onSwitchFunctionLegends = null, string[] offSwitchFunctionLegends = null,
                             LedColourType onSwitchBaseColour = LedColourType.None, LedColourType offSwitchBaseColour = LedColourType.None) {
            //define the control we'll be calling with the virtual function's values, if we redefine the original function
            var controlName = onSwitchFunctionName + ".OnOffSwitchesControl";
            m_switchControl = new OnOffSwitchesControl( controlName,
                                                        originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index,
                                                        this );

            // Null legends mean the legends are derived from the original's Prepare data, with "
            // On" or " Off" suffixes added.
            CreateOnSwitchLegends = onSwitchFunctionLegends == null;
            CreateOffSwitchLegends = offSwitchFunctionLegends == null;
            //create the adaptor's "virtual" functions that our control can manipulate, before we change the original function
            OnSwitchFunction = new OnOffSwitchesFunction( functionName: onSwitchFunctionName, regularity: originalFunctionId.Regularity,
                                                          regular: originalFunctionId.Regular, index: originalFunctionId.Index,
                                                          adaptor: this, legends: onSwitchFunctionLegends, initialBaseColour: onSwitchBaseColour, isSwitchOn: true );
            OffSwitchFunction = new OnOffSwitchesFunction( functionName: offSwitchFunctionName, regularity: originalFunctionId.Regularity,
                                                        regular: originalFunctionId.Regular, index: originalFunctionId.Index,
                                                        adaptor: this, legends: offSwitchFunctionLegends, initialBaseColour: offSwitchBaseColour, isSwitchOn: false );

            // A base colour of None means the original's base colour is passed through. An
            // explicit colour stays fixed on that switch.
            PassBaseColourThroughToOnSwitch = onSwitchBaseColour == LedColourType.None;
            PassBaseColourThroughToOffSwitch = offSwitchBaseColour == LedColourType.None;

            //assign our Control to the og function
            Assigner.TheAssigner.AssignById( m_switchControl, originalFunctionId );
        }

        /// <summary>This is set by our control's Display() function, because the underlying function supplies us with a display value</summary>
        protected void ControlDisplayValueChanged( LedValueEventArgs ledValueEventArgs) {
            m_lastLedValue = ledValueEventArgs; //to know our own state
            bool originalFunctionIsOn = OriginalFunctionIsOn;
            //Always use our LedValueEventArgs, as they are initialised in the correct channels as with the Touchscreen. Trim's velocity would be on the wrong thing...
            OnSwitchFunction.SendToDisplays(originalFunctionIsOn ? LedValueEventArgs.On : LedValueEventArgs.Off);
            OffSwitchFunction.SendToDisplays(originalFunctionIsOn ? LedValueEventArgs.Off : LedValueEventArgs.On);
        }

        /// <summary>
        /// Set function legends, if the user hasn't supplied their own versions
        /// </summary>
        private void SetFunctionLegendsIfRequired( PrepareEventArgs originalFunctionPrepareData, bool prepareAgain = true ) {
            // prepareAgain is false when this is called from the control's Prepare, so replacing
            // legends does not request another prepare from within the current one.
            if( CreateOnSwitchLegends )
            {
                OnSwitchFunction.ReplaceLegends( AppendSuffixToLegends( originalFunctionPrepareData.Legends, "On" ), prepareAgain);
            }
            if( CreateOffSwitchLegends )
            {
                OffSwitchFunction.ReplaceLegends( AppendSuffixToLegends( originalFunctionPrepareData.Legends, "Off" ), prepareAgain );
            }
        }

        /// <summary>
        /// Takes an original, existing set of legends and creates a new copy with the suffix appended to each legend
        /// </summary>
        private string[] AppendSuffixToLegends( string[] originalLegends, string suffix ) {
            string[] newLegends;
            // With no original legends, the result is just the suffix, for example {"On"}.
            if( originalLegends == null || originalLegends.Length == 0 ) {
                newLegends = new[] { suffix };
            }
            else {
                // The result is one longer than the input. The first entry is kept bare and every
                // original entry gets the suffix, so {"Mute"} becomes {"Mute", "Mute On"}.
                newLegends = new string[originalLegends.Length + 1];
                newLegends[0] = originalLegends[0];
                string actualSuffix = " " + suffix;
                for( int i = 0; i < originalLegends.Length; i++ )
                {
                    newLegends[i + 1] = originalLegends[i] + actualSuffix;
                }
            }

            return newLegends;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("OnOffSwitches");

        private class OnOffSwitchesControl : AssignerControl {
            private readonly OnOffSwitches m_adaptor;

            public OnOffSwitchesControl( string name, AssignerRegularity regularity, int regular, int index, OnOffSwitches adaptor ) :
                base( name, regularity, regular, index ) {
                m_adaptor = adaptor;
            }

            public override void Display(ValueEventArgs e) {
                if (e is LedValueEventArgs args)
                    m_adaptor.ControlDisplayValueChanged( args );
                else
                    s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0,
                                        "OnOffSwitches.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                                        e.GetType(), typeof( LedValueEventArgs ));
            }

            public override void Prepare( PrepareEventArgs e ) {
                // Legends are regenerated before the Prepare data is passed on. Passing legends
                // through is disabled below, because the suffixed copies are set here instead.
                m_adaptor.SetFunctionLegendsIfRequired( e, prepareAgain: false );
                HelperFunctions.PassOnPrepareData( e, m_adaptor.OnSwitchFunction, false, m_adaptor.PassBaseColourThroughToOnSwitch, true, true ); //leds tell underlying button what to do with its leds
                HelperFunctions.PassOnPrepareData( e, m_adaptor.OffSwitchFunction, false, m_adaptor.PassBaseColourThroughToOffSwitch, true, true ); //leds tell underlying button what to do with its leds
            }
        }

        /// <summary>Implementation of the function for this adaptor, which redirects its input to the control of the original function</summary>
        private  class OnOffSwitchesFunction : AssignerFunction {
            private readonly OnOffSwitches m_adaptor;
            private readonly bool m_isSwitchOnFunction;

            public OnOffSwitchesFunction( string functionName, AssignerRegularity regularity, int regular, int index, OnOffSwitches adaptor,
                                          string[] legends, LedColourType initialBaseColour, bool isSwitchOn) :
                base( name: functionName, regularity: regularity,
                      regular: regular, index: index, displayAs: DisplayAs.SingleColourSwitch,
                      initialValue: null, inputValid: InputValidity.Valid, outputValid: OutputValidity.Valid, baseColour: initialBaseColour) {
                m_adaptor = adaptor;
                m_isSwitchOnFunction = isSwitchOn;
                // Placeholder legends are used until Prepare supplies derived ones, and only when
                // the caller gave none.
                AddLegends( legends ?? s_placeholderLegends );
            }

            /// <summary>
            /// Maps any press to this switch's fixed direction. Pressed or On sends On from the on
            /// switch and Off from the off switch. An Off received sends the opposite of this
            /// switch's direction.
            /// </summary>
            protected internal override void Input( ValueEventArgs e ) {
                if ( !( e is SwitchValueEventArgs switchValueEventArgs ) ) {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "OnOffSwitchesFunction.Input() called, but value isn't SwitchValueEventArgs" );
                    return;
                }

                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} Adaptor function received input {1}", m_isSwitchOnFunction ? "SwitchOn" : "SwitchOff", switchValueEventArgs.SwitchValue.ToString() );
                bool? switchVal = switchValueEventArgs.SwitchValue switch
                                   {
                                      SwitchEventType.Pressed => m_isSwitchOnFunction,
                                      SwitchEventType.On => m_isSwitchOnFunction,
                                      SwitchEventType.Off => !m_isSwitchOnFunction,
                                      _ => (bool?) null
                                   };

                // Values other than Pressed, On and Off, such as Unpressed or PrePressed, go to
                // the original unchanged.
                if (switchVal == null)
                    SendToControl( switchValueEventArgs ); //relay unknown switch values unchanged
                else
                    SendToControl( new SwitchValueEventArgs( switchVal.Value ? SwitchEventType.On : SwitchEventType.Off,
                                                             surfaceId: switchValueEventArgs.SurfaceId ) );
            }

            private void SendToControl(SwitchValueEventArgs switchValueEventArgs) {
                //Invoke control function using the value passed to the Function, which doesn't call the control function if values are the same as it remembers the last one we sent
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control", switchValueEventArgs.SwitchValue );
                m_adaptor.m_switchControl.Send( switchValueEventArgs );
            }

            private static readonly string[] s_placeholderLegends = {"----"};
        }
    }
}
