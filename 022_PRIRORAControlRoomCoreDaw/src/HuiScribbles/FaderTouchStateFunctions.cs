/*
 * Holds the fader touch-sense state for each DAW channel on one port. The constructor asks
 * RegularityUtils for the port's channel regulars. For each regular it creates one input-only
 * BoolPressStateAssignerFunction under the given function name at ControlRoom regularity. Each
 * function records whether its last switch input was a press, and GetFaderTouchSenseState reads
 * that flag by regular.
 */
using PRIRORA.AssignerLib;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class FaderTouchStateFunctions
    //====================================
    {
        #region Fields

        /// <summary>
        /// Keyed by channel regular; Add throws if the regular list repeats a value.
        /// </summary>
        readonly private Dictionary<int, BoolPressStateAssignerFunction> m_perChanTouchStateFunctions = new Dictionary<int, BoolPressStateAssignerFunction>();
        #endregion Fields

        #region Constructors

        public FaderTouchStateFunctions(int portRegular, string functionName)
        {
            var chanRegulars = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(portRegular);
            foreach (var chanReg in chanRegulars)
            {
                m_perChanTouchStateFunctions.Add(chanReg, 
                                                 new BoolPressStateAssignerFunction(new NetworkTypes.FunctionId(functionName, 
                                                                                                   NetworkTypes.AssignerRegularity.ControlRoom, 
                                                                                                   chanReg))
                                                );
            }
        }
        #endregion

        #region External Methods

        /// <summary>
        /// Returns false for a regular this port does not have, the same result as an untouched
        /// fader.
        /// </summary>
        public bool GetFaderTouchSenseState(int chanRegular)
        {
            BoolPressStateAssignerFunction function;
            if (m_perChanTouchStateFunctions.TryGetValue(chanRegular, out function))
            {
                return function.IsPressed;
            }

            return false;
        }
        #endregion External Methods

        #region Local Types

        private class BoolPressStateAssignerFunction : AssignerFunction
        {
            public BoolPressStateAssignerFunction(NetworkTypes.FunctionId functionId)
                : base(functionId,
                       NetworkTypes.DisplayAs.InputOnly,
                       NetworkTypes.BoolValueEventArgs.False,
                       NetworkTypes.InputValidity.Get,
                       NetworkTypes.OutputValidity.Discrete,
                       NetworkTypes.DisplayUnits.Leds,
                       NetworkTypes.LedColourType.Red,
                       true)
            {}

            public bool IsPressed { get; private set; }

            /// <summary>
            /// Only switch inputs change the state: Press sets true and any other switch event sets
            /// false, while other value types leave it unchanged. Before any input, IsPressed is
            /// false.
            /// </summary>
            protected internal override void Input(NetworkTypes.ValueEventArgs e)
            {
                var switchValue = e as NetworkTypes.SwitchValueEventArgs;
                if (switchValue != null)
                {
                    IsPressed = (switchValue.SwitchValue == NetworkTypes.SwitchEventType.Press);
                }
            }
        }
        #endregion Local Types
    }
}
