/*
 * Maps a layer regular and a tile regular to a virtual MIDI port: the layer picks a port range,
 * and the tile's offset from the lowest NucleusX regular picks a port within that range.
 */
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualMidi;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class NucleusXVirtualMidiPortMapper
    {
        public NucleusXVirtualMidiPortMapper(int layerRegular, int tileRegular)
        {
            m_layerRegular = layerRegular;
            m_tileRegular = tileRegular;
        }

        public int Port
        {
            get
            {
                // Computed on every read. For example, the lowest NucleusX tile regular gives
                // index 0, the first port of the range, while an offset past the range's length
                // makes ElementAt throw.
                var portRange = LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(m_layerRegular);

                int portIndex = m_tileRegular - AssignerRegularity.NucleusX.Min();
                int virtualMidiPort = portRange.AllPortsInRange.ElementAt(portIndex);

                return virtualMidiPort;
            }
        }

        private readonly int m_layerRegular;
        private readonly int m_tileRegular;
    }
}
