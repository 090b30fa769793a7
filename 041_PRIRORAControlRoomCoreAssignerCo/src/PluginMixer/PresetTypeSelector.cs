/*
 * Keeps a two-entry list of hosted plugin types whose front entry is the current choice, and wires
 * that list to the assigner. The constructor binds one event control per type to a per-type
 * "SelectPresets" function. It then registers a scroll function that calls back into
 * ScrollDisplayList, a read-only list function seeded with the upper-case type names, and a switch
 * function that confirms the choice. Scrolling reorders the list and re-sends the names;
 * confirming pulses the control of the front type.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    /// <summary>
    /// Handles the up/down scrolling between preset types.
    /// </summary>
    public class PresetTypeSelector : IPresetDisplayScroller
    {
        private const int NumDisplayablePluginTypeNames = 2;
        private readonly ReadonlyStringListAssignerFunction m_displayListFunction;
        /// <summary>
        /// Static fields are initialised before any instance initialiser runs, so
        /// s_defaultPresetTypes is already set here even though it is declared below. The list
        /// starts as BusCompressor, then ChannelStrip.
        /// </summary>
        private readonly List<HostedPluginType> m_pluginTypeDisplayList = s_defaultPresetTypes.ToList();
        /// <summary>
        /// Filled once in the constructor, with one entry per default type; Add would throw if the
        /// defaults held a type twice.
        /// </summary>
        private readonly Dictionary<HostedPluginType, EventAssignerControl> m_pluginTypeToAssignerControl = new();

        private static readonly IReadOnlyList<HostedPluginType> s_defaultPresetTypes = new List<HostedPluginType>() { HostedPluginType.BusCompressor,  HostedPluginType.ChannelStrip };

        public PresetTypeSelector(string scrollDeltaFunctionName,
                                  string displayListFunctionName,
                                  string selectFunctionName,
                                  AssignerRegularity functionRegularity,
                                  int functionRegular)
        {
            foreach (HostedPluginType policy in s_defaultPresetTypes)
            {

                // Control and function ids share the type name. For BusCompressor, the control
                // "SelectPresets.BusCompressor.Ctrl" is assigned to the function
                // "SelectPresets.BusCompressor", so sending on the control drives that function.
                EventAssignerControl numericControl = new EventAssignerControl(new ControlId($"SelectPresets.{policy}.Ctrl", functionRegularity, functionRegular));
                m_pluginTypeToAssignerControl.Add(policy, numericControl);
                Assigner.TheAssigner.AssignById(numericControl.Id, new FunctionId($"SelectPresets.{policy}", functionRegularity, functionRegular));
            }

            // The function holds this selector as its IPresetDisplayScroller and routes scroll
            // deltas to ScrollDisplayList.
            new PresetsScrollFunction(new FunctionId(scrollDeltaFunctionName, functionRegularity, functionRegular, 0), this);

            // Seeded with the names in their current order, so the display has values before any
            // scroll.
            m_displayListFunction = new ReadonlyStringListAssignerFunction(new FunctionId(displayListFunctionName, functionRegularity, functionRegular), 
                                                                           new StringListValueEventArgs(GetPluginTypeNamesStringListArgs()), null);

            new EventSwitchAssignerFunction(selectFunctionName, functionRegularity, functionRegular, 0, ConfirmSelectAction);
        }

        /// <summary>
        /// With only two entries, scrolling means reversing the list. A positive amount moves
        /// ChannelStrip to the front and a negative amount moves BusCompressor to the front.
        /// Repeated scrolls in the same direction leave the list unchanged, and zero changes
        /// nothing. The list is always re-sent, even when nothing changed.
        /// </summary>
        void IPresetDisplayScroller.ScrollDisplayList(int amount)
        {
            if (amount > 0)
            {
                if (GetCurrentPresetSelection() != HostedPluginType.ChannelStrip)
                {
                    m_pluginTypeDisplayList.Reverse();
                }
            }
            else if (amount < 0)
            {
                if (GetCurrentPresetSelection() != HostedPluginType.BusCompressor)
                {
                    m_pluginTypeDisplayList.Reverse();
                }
            }

            m_displayListFunction.SendValue(GetPluginTypeNamesStringListArgs());
        }

        private void ConfirmSelectAction(EventSwitchAssignerFunction arg1, SwitchValueEventArgs arg2)
        {
            // A Press sends Press and then Release on the front type's control, so one button push
            // fires that preset function once; every other switch value does nothing.
            if (arg2.SwitchValue == SwitchEventType.Press && m_pluginTypeToAssignerControl.TryGetValue(GetCurrentPresetSelection(), out EventAssignerControl? control))
            {
                // send press and release to set preset
                control.Send(SwitchValueEventArgs.Press);
                control.Send(SwitchValueEventArgs.Release); 
            }
        }

        /// <summary>
        /// The list always holds two entries, so this returns the front entry rather than a
        /// default.
        /// </summary>
        private HostedPluginType GetCurrentPresetSelection() => m_pluginTypeDisplayList.FirstOrDefault();

        /// <summary>
        /// Rebuilt in display order on each call, so the first name always matches
        /// GetCurrentPresetSelection.
        /// </summary>
        private List<string> GetPluginTypeNamesStringListArgs() => m_pluginTypeDisplayList.Select(pt => pt.GetUpperCaseDescriptionString()).ToList();
    }
}
