/*
 * Maps a layer plus a tile or DAW-control regular to one virtual MIDI port by offsetting into the
 * layer's port range.
 */
using System.Linq;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class VirtualMidiPortMapper
    {
        private readonly int m_layerRegular;
        private readonly int m_tileRegular;
        private readonly AssignerRegularity m_regularity;

        public VirtualMidiPortMapper(int layerRegular, int tileRegular, AssignerRegularity regularity)
        {
            m_layerRegular = layerRegular;
            m_tileRegular = tileRegular;
            m_regularity = regularity;
        }

        public int Port
        {
            get
            {
                // Tile|Ctrl indices are 1-based. These index the Daw Ports, which are 0-based.
                var dawPortRange = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(m_layerRegular, m_regularity);
                // Subtracting the regularity's minimum turns the regular into a zero-based offset.
                // If that minimum is 1, regular 3 picks the third port in the range. An offset
                // past the range's end makes ElementAt throw.
                switch (m_regularity)
                {
                    case AssignerRegularity.DawCtrlRegularityLower:
                        return dawPortRange.ElementAt(m_tileRegular - AssignerRegularityHelper.Min(AssignerRegularity.DawCtrl));

                    case AssignerRegularity.TileRegularityLower:
                        return dawPortRange.ElementAt(m_tileRegular - AssignerRegularityHelper.Min(AssignerRegularity.Tile));

                    default:
                        // Any other regularity yields port 0.
                        return 0;
                }
            }
        }
    }
}
