/*
 * Creates one PerDawChannelSendActiveFunctions, named under the SendActive root, for each virtual
 * MIDI port in each control-surface layer's port range; the created objects are not stored in any
 * field.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
    public class HuiSendActiveFunctions
    {
        public HuiSendActiveFunctions()
        {
            foreach (int layer in AssignerRegularity.ControlSurfaceLayers.AllRegulars())
            {
                CreatePerLayerFunctions(layer);
            }
        }

        private void CreatePerLayerFunctions(int layer)
        {
            foreach (int portRegular in LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(layer))
            {
                new PerDawChannelSendActiveFunctions(portRegular, "SendActive");
            }
        }
    }
}
