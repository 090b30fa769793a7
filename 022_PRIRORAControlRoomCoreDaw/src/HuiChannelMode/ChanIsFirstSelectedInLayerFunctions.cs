/*
 * Lights one LED per DAW channel in a layer to mark the first channel in the layer's
 * selected-channel list. The constructor builds a read-only LED function for every channel regular
 * on the layer's virtual MIDI ports and subscribes to a selected-channel list control for the
 * layer. Each list change switches the previous first channel's LED off and the new one's LED on,
 * so at most one of these LEDs is lit.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement.SelectionState;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiChannelMode
{
    public class ChanIsFirstSelectedInLayerFunctions
    {
        /// <summary>
        /// Regular value meaning that no channel is first-selected; it is also the start value of
        /// m_currentFirstSelectedRegular.
        /// </summary>
        private const int NoChannelRegular = 0;
        private readonly SelectedChannelListControl m_selectedChansControl;
        private readonly Dictionary<int, ReadonlyLedAssignerFunction> m_funcs = new Dictionary<int, ReadonlyLedAssignerFunction>();
        private int m_currentFirstSelectedRegular;

        public ChanIsFirstSelectedInLayerFunctions(int layer)
        {
            var virtualMidiPortsInLayer = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer);
            foreach (var virtualMidiPort in virtualMidiPortsInLayer)
            {
                var channelRegularsInPort = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(virtualMidiPort);
                foreach (var channelRegular in channelRegularsInPort)
                {
                    m_funcs.Add(channelRegular, new ReadonlyLedAssignerFunction("ChanIsFirstSelectedInLayer", AssignerRegularity.PerDawChannel, channelRegular));
                }
            }
            m_selectedChansControl = new SelectedChannelListControl("SelectedChansInLayer",
                                                                         AssignerRegularity.PerUf8Layer,
                                                                         layer);
            m_selectedChansControl.SelectedChannelsChanged += SelectedChannelsChanged;
        }

        private void SelectedChannelsChanged(object sender, IntListValueEventArgs e)
        {
            // FirstOrDefault gives 0 for an empty selection, which equals NoChannelRegular, so
            // clearing the selection turns the old LED off and lights none.
            var computedFirstSelectedChan = m_selectedChansControl.CurrentlySelectedChannels.FirstOrDefault();
            if (computedFirstSelectedChan != m_currentFirstSelectedRegular)
            {
                if (m_currentFirstSelectedRegular != NoChannelRegular)
                {
                    // Any nonzero regular looked up here or below must be a key of m_funcs,
                    // meaning a channel on this layer's ports; otherwise the indexer throws.
                    m_funcs[m_currentFirstSelectedRegular].SendLedStatusToDisplays(LedStatus.Off);
                }
                if (computedFirstSelectedChan != NoChannelRegular)
                {
                    m_funcs[computedFirstSelectedChan].SendLedStatusToDisplays(LedStatus.On);
                }
                m_currentFirstSelectedRegular = computedFirstSelectedChan;
            }
        }
    }
}
