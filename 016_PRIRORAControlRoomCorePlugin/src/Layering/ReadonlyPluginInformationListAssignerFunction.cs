/*
 * Holds the latest plugin information list as this function's displayed value.
 * SendNewInformationList wraps a list and its host and sends them to displays, and
 * CurrentPluginInformationList reads the list back from LastDisplayedValue. Input ignores every
 * value.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class ReadonlyPluginInformationListAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// One empty instance shared by every function of this type; it serves both as the initial
        /// value and as the fallback list.
        /// </summary>
        private static readonly PluginInformationListValueEventArgs s_defaultEmptyValue = new PluginInformationListValueEventArgs(new List<PluginInformation>(), PluginHost.None); 
       
        public ReadonlyPluginInformationListAssignerFunction(FunctionId functionId) : base(functionId, DisplayAs.Error, s_defaultEmptyValue,
            InputValidity.Display, OutputValidity.Control, DisplayUnits.State, LedColourType.State, true)
        {
        }

        /// <summary>
        /// Falls back to the shared empty list when nothing of the expected type has been
        /// displayed, so callers see an empty list before the first send.
        /// </summary>
        public IReadOnlyList<PluginInformation> CurrentPluginInformationList =>
            (LastDisplayedValue is PluginInformationListValueEventArgs intArg) ? intArg.PluginInfoList : s_defaultEmptyValue.PluginInfoList;
        
        public void SendNewInformationList(List<PluginInformation> newValue, PluginHost host) 
        {
            SendToDisplays(new PluginInformationListValueEventArgs(newValue, host));
        }
        
        protected internal override void Input(ValueEventArgs e)
        {
           
        }
    }
}
