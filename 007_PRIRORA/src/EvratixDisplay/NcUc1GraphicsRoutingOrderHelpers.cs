using PRIRORA.Common;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;

namespace PRIRORA.EvratixDisplay
{
    public static class NcUc1GraphicsRoutingOrderHelpers
    {
        /// <summary>
        /// Returns the processing order to draw, and through the out flag reports whether the
        /// routing type is a stereo variant. Each mono/stereo pair maps to the same order.
        /// </summary>
        public static NcUc1GraphicsRoutingOrder ToNcUc1GraphicsRoutingOrder(this ChannelStripRoutingType routingType, out bool externalSidechain)
        {
            NcUc1GraphicsRoutingOrder routingOrder;

            switch (routingType)
            {
                case ChannelStripRoutingType.FiltersEqDynamicsStereo:
                case ChannelStripRoutingType.FiltersEqDynamicsMono:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_Eq_Dynamics;
                    break;
                case ChannelStripRoutingType.EqFiltersDynamicsStereo:
                case ChannelStripRoutingType.EqFiltersDynamicsMono:
                    routingOrder = NcUc1GraphicsRoutingOrder.Eq_Filters_Dynamics;
                    break;
                case ChannelStripRoutingType.DynamicsEqFiltersStereo:
                case ChannelStripRoutingType.DynamicsEqFiltersMono:
                    routingOrder = NcUc1GraphicsRoutingOrder.Dynamics_Eq_Filters;
                    break;
                case ChannelStripRoutingType.FiltersDynamicsEqStereo:
                case ChannelStripRoutingType.FiltersDynamicsEqMono:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_Dynamics_Eq;
                    break;
                case ChannelStripRoutingType.FiltersSideChainDynamicsEqMono:
                case ChannelStripRoutingType.FiltersSideChainDynamicsEqStereo:
                    routingOrder = NcUc1GraphicsRoutingOrder.FiltersSideChain_Dynamics_Eq;
                    break;
                case ChannelStripRoutingType.FiltersEqSideChainDynamicsMono:
                case ChannelStripRoutingType.FiltersEqSideChainDynamicsStereo:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_EqSideChain_Dynamics;
                    break;
                case ChannelStripRoutingType.EqFiltersSideChainDynamicsMono:
                case ChannelStripRoutingType.EqFiltersSideChainDynamicsStereo:
                    routingOrder = NcUc1GraphicsRoutingOrder.Eq_FiltersSideChain_Dynamics;
                    break;
                case ChannelStripRoutingType.EqSideChainFiltersSideChainDynamicsMono:
                case ChannelStripRoutingType.EqSideChainFiltersSideChainDynamicsStereo:
                    routingOrder = NcUc1GraphicsRoutingOrder.EqSideChain_FiltersSideChain_Dynamics;
                    break;
                case ChannelStripRoutingType.FiltersDynamicsEqSideChainMono:
                case ChannelStripRoutingType.FiltersDynamicsEqSideChainStereo:
                    routingOrder = NcUc1GraphicsRoutingOrder.Filters_Dynamics_EqSideChain;
                    break;
                case ChannelStripRoutingType.DynamicsFiltersEqSideChainMono:
                case ChannelStripRoutingType.DynamicsFiltersEqSideChainStereo:
                    routingOrder = NcUc1GraphicsRoutingOrder.Dynamics_Filters_EqSideChain;
                    break;
                case ChannelStripRoutingType.EqForDraw:
                // EqForDraw and any unlisted routing type draw no order.
                default:
                    routingOrder = NcUc1GraphicsRoutingOrder.None;
                    break;
            }

            // The out flag depends only on the stereo/mono split; it does not depend on whether
            // the type's name includes SideChain. Every Stereo type sets it true, and so when a
            // new Stereo routing type is added, it must be added to both switches.
            switch (routingType)
            {
                case ChannelStripRoutingType.FiltersEqDynamicsStereo:
                case ChannelStripRoutingType.EqFiltersDynamicsStereo:
                case ChannelStripRoutingType.DynamicsEqFiltersStereo:
                case ChannelStripRoutingType.FiltersDynamicsEqStereo:
                case ChannelStripRoutingType.FiltersSideChainDynamicsEqStereo:
                case ChannelStripRoutingType.FiltersEqSideChainDynamicsStereo:
                case ChannelStripRoutingType.EqFiltersSideChainDynamicsStereo:
                case ChannelStripRoutingType.EqSideChainFiltersSideChainDynamicsStereo:
                case ChannelStripRoutingType.FiltersDynamicsEqSideChainStereo:
                case ChannelStripRoutingType.DynamicsFiltersEqSideChainStereo:
                    externalSidechain = true;
                    break;
                default:
                    externalSidechain = false;
                    break;
            }

            return routingOrder;
        }
    }
}
