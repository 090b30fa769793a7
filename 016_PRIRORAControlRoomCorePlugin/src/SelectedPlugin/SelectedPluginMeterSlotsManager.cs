/*
 * Restricts the meter plugins' slot serialization and UDP sending to the slot of the currently
 * selected meter plugin. The single lazily created instance serves the Meter hosted type. Init
 * binds a display-if-valid control to the SelectedPlugin.Meter function. Each change then disables
 * every plugin type's slots and re-enables one slot for the new selection. Nothing happens until
 * Init is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.SelectedPlugin
{
    public class SelectedPluginMeterSlotsManager
    {
        public static SelectedPluginMeterSlotsManager MeterPluginInstance { get { return s_meterPluginLazy.Value; } }

        private static readonly Lazy<SelectedPluginMeterSlotsManager> s_meterPluginLazy = new Lazy<SelectedPluginMeterSlotsManager>(() => new SelectedPluginMeterSlotsManager(HostedPluginType.Meter));
        private readonly HostedPluginType m_hostedPluginType;
        private readonly IReadOnlyList<PluginType> m_allPluginTypesFromHostedType;

        private SelectedPluginMeterSlotsManager(HostedPluginType hostedPluginType)
        {
            m_hostedPluginType = hostedPluginType;
            // Converts each regularity expected for the hosted type into its plugin type, so the
            // handler can disable all of them in one pass.
            m_allPluginTypesFromHostedType = HostedPluginTypeEx.GetExpectedRegularities(m_hostedPluginType).Select(reg => PluginRegularityUtils.GetPluginTypeForRegularity(reg)).ToList();
        }

        public void Init()
        {
            var displayIfValidControl = new DisplayIfValidEventAssignerControl($"{nameof(SelectedPluginMeterSlotsManager)}{m_hostedPluginType}PluginControl", AssignerRegularity.ConnectedPluginNoHostedPluginIsSelected);
            // For the Meter type, this names the function "SelectedPlugin.Meter".
            var functionId = new FunctionId($"{nameof(SelectedPlugin)}.{m_hostedPluginType}", AssignerRegularity.OrderedPluginsControllingDaw);
            displayIfValidControl.DisplayIfValidChanged += SelectedPluginControl_DisplayIfValidChanged;
            Assigner.TheAssigner.AssignById(displayIfValidControl.Id, functionId);
        }

        private void SelectedPluginControl_DisplayIfValidChanged(object sender, NetworkTypes.ValueEventArgs e)
        {
            if (e is RegularityRegularValueEventArgs regValueEvt)
            {
                foreach (var pluginType in m_allPluginTypesFromHostedType)
                {
                    // Disable sending slots until the right plugin logic plugin regularity and regular are received
                    PluginDataManager.Instance.DisableSlotSerializationAndUdpSending(pluginType, true);
                }

                // A NotSet selection leaves every slot disabled.
                if (regValueEvt != RegularityRegularValueEventArgs.NotSet)
                {
                    // Enable slots for new active plugin
                    var pluginType = PluginRegularityUtils.GetPluginTypeForRegularity(regValueEvt.Regularity);
                    // Regulars count from 1 while slots count from 0, so regular 1 enables slot 0.
                    int slot = regValueEvt.Regular - 1; // Zero-indexed slots
                    PluginDataManager.Instance.DisableSlotSerializationAndUdpSending(pluginType, slot, false);
                }
            }
        }
    }
}
