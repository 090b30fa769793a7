/*
 * Translates a channel-strip routing type into the display's processing-order enum plus a separate
 * flag, using two independent switches over the same input. The first switch picks the order from
 * the number in the routing type's name, and the second sets the flag from its letter, so a
 * routing type added to one switch must also be added to the other. Case order within each pair
 * does not matter, because both members fall through to the same assignment.
 */
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.EvratixDisplay
{
    public static class NcUc1GraphicsRoutingOrderHelpers
    {
        /// <summary>
        /// Returns the processing order to draw, and through the out flag reports whether the
        /// routing type is a stereo variant. Each mono/stereo pair maps to the same order: routing
        /// type N a (mono) and N b (stereo) draw the Nth order of NcUc1GraphicsRoutingOrder.
        /// </summary>
        public static NcUc1GraphicsRoutingOrder ToNcUc1GraphicsRoutingOrder(this ChannelStripRoutingType routingType, out bool externalSidechain)
        {
            NcUc1GraphicsRoutingOrder routingOrder;

            // Cases 1 to 4 give orders with no SideChain stage; cases 5 to 10 give orders where
            // SideChain is attached to the Filters or Eq stage, as the member names show.
            switch (routingType)
            {
                case ChannelStripRoutingType.ChannelStripRoutingType_1b:
                case ChannelStripRoutingType.ChannelStripRoutingType_1a:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_Eq_Dynamics;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_2b:
                case ChannelStripRoutingType.ChannelStripRoutingType_2a:
                    routingOrder = NcUc1GraphicsRoutingOrder.Eq_Filters_Dynamics;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_3b:
                case ChannelStripRoutingType.ChannelStripRoutingType_3a:
                    routingOrder = NcUc1GraphicsRoutingOrder.Dynamics_Eq_Filters;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_4b:
                case ChannelStripRoutingType.ChannelStripRoutingType_4a:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_Dynamics_Eq;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_5a:
                case ChannelStripRoutingType.ChannelStripRoutingType_5b:
                    routingOrder = NcUc1GraphicsRoutingOrder.FiltersSideChain_Dynamics_Eq;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_6a:
                case ChannelStripRoutingType.ChannelStripRoutingType_6b:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_EqSideChain_Dynamics;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_7a:
                case ChannelStripRoutingType.ChannelStripRoutingType_7b:
                    routingOrder = NcUc1GraphicsRoutingOrder.Eq_FiltersSideChain_Dynamics;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_8a:
                case ChannelStripRoutingType.ChannelStripRoutingType_8b:
                    routingOrder = NcUc1GraphicsRoutingOrder.EqSideChain_FiltersSideChain_Dynamics;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_9a:
                case ChannelStripRoutingType.ChannelStripRoutingType_9b:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_Dynamics_EqSideChain;
                    break;
                case ChannelStripRoutingType.ChannelStripRoutingType_10a:
                case ChannelStripRoutingType.ChannelStripRoutingType_10b:
                    routingOrder = NcUc1GraphicsRoutingOrder.Dynamics_Filters_EqSideChain;
                    break;
                // Any unlisted routing type draws no order.
                default:
                    routingOrder = NcUc1GraphicsRoutingOrder.None;
                    break;
            }

            // The flag depends only on the b suffix, not on the order chosen above: 1b yields
            // Filters_Eq_Dynamics, whose name has no SideChain, yet sets externalSidechain true,
            // while 7a yields Eq_FiltersSideChain_Dynamics with the flag false.
            switch (routingType)
            {
                case ChannelStripRoutingType.ChannelStripRoutingType_1b:
                case ChannelStripRoutingType.ChannelStripRoutingType_2b:
                case ChannelStripRoutingType.ChannelStripRoutingType_3b:
                case ChannelStripRoutingType.ChannelStripRoutingType_4b:
                case ChannelStripRoutingType.ChannelStripRoutingType_5b:
                case ChannelStripRoutingType.ChannelStripRoutingType_6b:
                case ChannelStripRoutingType.ChannelStripRoutingType_7b:
                case ChannelStripRoutingType.ChannelStripRoutingType_8b:
                case ChannelStripRoutingType.ChannelStripRoutingType_9b:
                case ChannelStripRoutingType.ChannelStripRoutingType_10b:
                    externalSidechain = true;
                    break;
                default:
                    // Every a member and every unlisted type land here, so the out parameter is
                    // assigned on all paths, as C# requires.
                    externalSidechain = false;
                    break;
            }

            // Example: 8b returns EqSideChain_FiltersSideChain_Dynamics with externalSidechain
            // true, and an unlisted value returns None and false.
            return routingOrder;
        }
    }
}
