using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.UtilsLib;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// The virtual MIDI ports of one layer: NumMidiPortsPerDaw consecutive ports.
    /// </summary>
    public class VirtualMidiPortRange
    {
        private readonly int m_count;

        public VirtualMidiPortRange(int first, int count)
        {
            First = first;
            m_count = count;
        }

        public int First { get; }

        public IEnumerable<int> AllPortsInRange => Enumerable.Range(First, m_count);
    }

    /// <summary>
    /// Layers take the virtual MIDI ports in blocks, numbered from 1: layer 1 has ports 1 to
    /// NumMidiPortsPerDaw, layer 2 the next block, and so on.
    /// </summary>
    public static class LayerAndVirtualMidiPortMapping
    {
        public static VirtualMidiPortRange GetVirtualMidiPortRangeForLayer(int layer)
        {
            int portsPerLayer = ControlRoomConstants.NumMidiPortsPerDaw;
            PriroraAssert.Assert(layer >= 1, $"GetVirtualMidiPortRangeForLayer: layer {layer} is not valid.");
            // With 4 ports per layer, layer 3 starts at port 1 + 2 * 4 = 9.
            return new VirtualMidiPortRange(1 + (layer - 1) * portsPerLayer, portsPerLayer);
        }
    }
}
