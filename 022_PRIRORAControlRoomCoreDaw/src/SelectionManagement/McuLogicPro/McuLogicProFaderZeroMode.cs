/*
 * Drives the EdShift switch on the first virtual MIDI port of a layer from two per-layer settings.
 * Two automatic receiver controls are assigned to the layer's selection mode and layer option
 * functions, and each caches the latest enum value it receives. After each update the switch is
 * pressed when both values are Zero and released otherwise.
 */
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

// ReSharper disable PossibleUnintendedReferenceComparison

namespace PRIRORA.ControlRoomCore.Daw.SelectionManagement.McuLogicPro
{
    public class McuLogicProFaderZeroMode
    {
        private SelectionMode m_curSelectionMode;
        private LayerOption m_curLayerOption;
        /// <summary>
        /// Holds the last state sent, starting false; it is compared against so that the switch is
        /// sent only when the state changes.
        /// </summary>
        private bool m_zeroModeOn;
        private readonly EventAssignerControl m_zeroModeControl;

        public McuLogicProFaderZeroMode(int layer)
        {
            AutoEventAssignerControl selectionModeReceiver = 
                new AutoEventAssignerControl("Automatic",AssignerRegularity.Dynamic);
            selectionModeReceiver.DisplayChanged += SelectionModeReceiverCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignById(selectionModeReceiver.Id, new FunctionId("LayerSelectionMode", AssignerRegularity.LayerSpecific, layer));

            AutoEventAssignerControl layerOptionReceiverControl =
                new AutoEventAssignerControl("Automatic", AssignerRegularity.Dynamic);
            layerOptionReceiverControl.DisplayChanged += LayerOptionReceiverCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignById(layerOptionReceiverControl.Id, new FunctionId("LayerOptionSelection", AssignerRegularity.LayerSpecific, layer));

            // First takes the first port of the layer's range; it throws InvalidOperationException
            // if the range is empty.
            int channelZeroMidiPort = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer).First();
            var controlId = new ControlId("McuLogicProFaderZeroMode", AssignerRegularity.VirtualMidiPort, channelZeroMidiPort);
            var functionId = new FunctionId("EdShift", AssignerRegularity.VirtualMidiPort, channelZeroMidiPort);
            m_zeroModeControl = new EventAssignerControl(controlId);
            Assigner.TheAssigner.AssignById(controlId, functionId);
        }

        private void SelectionModeReceiverCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Values of any other type leave the cached mode unchanged and trigger no update.
            var enumValueEventArgs =e as EnumValueEventArgs<SelectionMode>;
            if (enumValueEventArgs!=null)
            {
                m_curSelectionMode = enumValueEventArgs.EnumValue;
                UpdateFaderZeroModeSwitchControls();
            }
        }

        private void LayerOptionReceiverCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            var enumValueEventArgs = e as EnumValueEventArgs<LayerOption>;
            if(enumValueEventArgs!=null)
            {
                m_curLayerOption = enumValueEventArgs.EnumValue;
                UpdateFaderZeroModeSwitchControls();
            }
        }

        private void UpdateFaderZeroModeSwitchControls()
        {
            // Both conditions are needed: selection mode Zero with any other layer option gives
            // false. Because m_zeroModeOn starts false, a first result of false sends nothing, and
            // the first true result sends Press.
            bool zeroModeOn = m_curSelectionMode.Equals(SelectionMode.Zero) && m_curLayerOption.Equals(LayerOption.Zero);
            if (zeroModeOn != m_zeroModeOn)
            {
                m_zeroModeOn = zeroModeOn;
                m_zeroModeControl.Send(m_zeroModeOn ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
            }
        }
    }
}
