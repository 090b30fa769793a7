/*
 * Lets a configured DAW instance be chosen as transport source and publishes that DAW's first
 * virtual MIDI port as a regularity/regular value. The constructor seeds a DAW-type table with
 * every valid instance set to DawTypeNone and creates the selector and read-only selected-port
 * functions. It also assigns a control whose DisplayChanged feeds OnDisplayChanged and subscribes
 * to DAW protocol changes. Each protocol change updates the table and relabels the selector's
 * entries. Choosing regular 0 or an instance whose type cannot be transport publishes NotSet
 * instead of a port.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class TransportSelector
    {
        public TransportSelector(string funcNamePrefix, AssignerRegularity regularity, int regular, int index)
        {
            // Set up the names of the Daw instances
            foreach (ConfiguredDawInstance cdi in ConfiguredDawInstanceEx.AllValidDawInstances)
            {
                // Starting every instance at DawTypeNone makes SupportsBeingTransport false until
                // a protocol change arrives. Until then, any selection publishes NotSet.
                m_dawInstanceToDawTypes.Add(cdi.GetDawRegular(), DawType.DawTypeNone);
            }

            string selectorFuncName = funcNamePrefix + SelectorFuncNameSuffix;
            string selectedDawPortFuncName = funcNamePrefix + SelectedDawPortFuncNameSuffix;

            // The selector starts on ConfiguredDawInstance.Invalid.
            SelectorFunction = new DawSelectionFunction(selectorFuncName, regularity, regular,
                index, EnumValueEventArgs<ConfiguredDawInstance>.GetEnumValueEventArgs(ConfiguredDawInstance.Invalid));
            // The port function starts at NotSet, which SelectableDawTransportFunctions treats as
            // "no port" without logging an error.
            m_selectedTransportDawPortFunction = new ReadonlyRegularityRegularAssignerFunction(
                selectedDawPortFuncName, regularity, regular, index,
                RegularityRegularValueEventArgs.NotSet);
            var assignerControl = new EventAssignerControl(selectorFuncName + ".Ctrl", regularity, regular, index);
            // The handler is attached before the assignment, so a display change raised by Assign
            // is handled too.
            assignerControl.DisplayChanged += OnDisplayChanged;
            AssignerLib.Assigner.TheAssigner.Assign(assignerControl, SelectorFunction.GenericAssignerFunction);
            Singleton<DawProtocolMapper>.Instance.DawProtocolChanged += DawProtocolMapperOnDawProtocolChanged;
        }

        public DawSelectionFunction SelectorFunction { get; }
        /// <summary>
        /// SelectableDawTransportFunctions assigns its event control to this id and reacts to the
        /// values sent below.
        /// </summary>
        public FunctionId SelectedTransportDawPortFunctionId => m_selectedTransportDawPortFunction.Id;

        public const string SelectorFuncNameSuffix = "SelectedTransportDaw";
        /// <summary>
        /// With prefix P, the two function names become "PSelectedTransportDaw" and
        /// "PSelectedTransportDawPort".
        /// </summary>
        public const string SelectedDawPortFuncNameSuffix = SelectorFuncNameSuffix + "Port";

        private void OnDisplayChanged(object sender, ValueEventArgs e)
        {
            // Display values of any other type are ignored.
            EnumValueEventArgs<ConfiguredDawInstance> enumValEvArgsTask = e as EnumValueEventArgs<ConfiguredDawInstance>;
            if (enumValEvArgsTask != null)
            {
                int dawRegular = ConfiguredDawInstanceEx.GetDawRegular(enumValEvArgsTask.EnumValue);
                // Regular 0 publishes NotSet. A positive regular publishes NotSet when the table
                // shows its current type cannot act as transport.
                if (dawRegular == 0 || (dawRegular > 0 && !SupportsBeingTransport(m_dawInstanceToDawTypes[dawRegular])))
                {
                    m_selectedTransportDawPortFunction.SendValue(AssignerRegularity.NotSet, 0);
                    return;
                }

                // Use only first Daw Port for transport selection
                int virtualMidiPort = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(dawRegular).First();

                // The port goes out under DawRegularityLower, the same regularity used for the
                // keys of the per-port transport groups.
                m_selectedTransportDawPortFunction.SendValue(AssignerRegularity.DawRegularityLower, virtualMidiPort);
            }
        }

        private void DawProtocolMapperOnDawProtocolChanged(object sender, DawProtocolChangeEventArgs e)
        {
            int dawRegular = e.DawRegular;

            DawType dummyOldDawType;
            // TryGetValue is used only as a presence check. A regular not seeded in the
            // constructor throws instead of being added.
            if (m_dawInstanceToDawTypes.TryGetValue(dawRegular, out dummyOldDawType))
            {
                // Update to the new DAW type
                m_dawInstanceToDawTypes[dawRegular] = e.DawProtocolType;
            }
            else
            {
                throw new System.InvalidOperationException($"Bad DAW instance regular {dawRegular}");
            }
            // Every entry's label is rebuilt on each change, not just the one whose protocol
            // changed.
            UpdateDawInstanceProtocolNames();
        }

        private void UpdateDawInstanceProtocolNames()
        {
            Dictionary<ConfiguredDawInstance, string> configuredDawInstanceNames = new Dictionary<ConfiguredDawInstance, string>();
            foreach (KeyValuePair<int, DawType> kvp in m_dawInstanceToDawTypes)
            {
                // The int key is cast back to the enum, so this relies on each DAW regular
                // equalling its ConfiguredDawInstance value.
                ConfiguredDawInstance configuredDawInstance = (ConfiguredDawInstance) kvp.Key;
                DawType dawType = kvp.Value;
                if (SupportsBeingTransport(dawType))
                {
                    // An instance described "A" with type "B" is shown as "A (B)". The branch
                    // below gives "A (B - No Transport)".
                    configuredDawInstanceNames.Add(configuredDawInstance, configuredDawInstance.ToDescription() + " (" + dawType.ToDescription() + ")");
                }
                else
                {
                    configuredDawInstanceNames.Add(configuredDawInstance, configuredDawInstance.ToDescription() + " (" + dawType.ToDescription() + " - No Transport)");
                }

            }
            SelectorFunction.SetConfiguredDawInstanceNames(configuredDawInstanceNames);
        }

        private bool SupportsBeingTransport(DawType dawType)
        {
            // This relies on enum order: only types after DawTypeNone, up to and including
            // DawTypeProTools2024, count as transport-capable.
            return dawType > DawType.DawTypeNone && dawType <= DawType.DawTypeProTools2024;
        }
        
        private readonly ReadonlyRegularityRegularAssignerFunction m_selectedTransportDawPortFunction;
        /// <summary>
        /// Maps a DAW regular to its last reported protocol type. It is keyed only by the instances
        /// seeded in the constructor.
        /// </summary>
        private readonly Dictionary<int, DawType> m_dawInstanceToDawTypes = new Dictionary<int, DawType>();
    }
}
