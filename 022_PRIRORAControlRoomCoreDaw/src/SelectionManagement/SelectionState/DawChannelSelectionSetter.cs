/*
 * Sends selection taps to individual DAW channels. For each virtual MIDI port of the DAW it
 * creates one control per channel regular, keyed by that regular, and assigns each control to the
 * matching DawSel function. Each selection request is then sent as a press followed by a release
 * on the control for that channel.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState
{
    public class DawChannelSelectionSetter
    {
        private readonly Dictionary<int, EventAssignerControl> m_perDawChanSelControls = new Dictionary<int, EventAssignerControl>();

        public DawChannelSelectionSetter(int dawRegular)
        {
            CreateAndAssignControls(dawRegular);
        }

        /// <summary>
        /// The press and release are sent one after the other, so the target sees a complete tap. A
        /// channel regular with no control fails an assert instead of sending anything.
        /// </summary>
        public void SendSelectionOnValueForChannel(int channelRegular)
        {
            if (m_perDawChanSelControls.TryGetValue(channelRegular, out EventAssignerControl ctrl))
            {
                ctrl.Send(SwitchValueEventArgs.Press);
                ctrl.Send(SwitchValueEventArgs.Release);
            }
            else
            {
                PriroraAssert.Fail($"{nameof(SendSelectionOnValueForChannel)}: out of range channel " + channelRegular);
            }
        }

        private void CreateAndAssignControls(int dawRegular)
        {
            foreach (int curPort in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(dawRegular))
            {
                foreach (int curRegular in RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(curPort))
                {
                    var ctrl = new EventAssignerControl("DawChannelSelActuatorCtrl",
                        AssignerRegularity.NonRelativeNotANumberType, curRegular, 0);
                    // Dictionary.Add throws on a duplicate key, so the channel regulars must be
                    // distinct across all ports of the DAW.
                    m_perDawChanSelControls.Add(curRegular, ctrl);

                    Assigner.TheAssigner.AssignById(ctrl.Id, new FunctionId("DawSel", AssignerRegularity.NonRelativeNotANumberType, curRegular, 0));
                }
            }
        }
    }
}
