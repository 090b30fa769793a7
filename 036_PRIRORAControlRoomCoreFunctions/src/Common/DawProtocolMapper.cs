/*
 * Tracks, for every DAW regular, which protocol its virtual MIDI ports are configured for, and
 * announces changes. On construction it walks all DAW regulars, takes the first virtual MIDI port
 * of each, records NOT_MULTIPLEXED for it, and binds a listener control to that port's
 * "DawPortConfiguredProtocol" function. When a listener's display changes with a DawType value,
 * the handler updates both dictionaries under m_lock. Only if the type actually differs does it
 * raise DawProtocolChanged, and it does so after releasing the lock. Readers get whole
 * ConfiguredDawInfo instances through GetDawInfoForDaw, and the handler replaces those instances
 * instead of editing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Immutable record of one DAW's protocol and ports; the mapper swaps in a new instance on
    /// every change.
    /// </summary>
    public class ConfiguredDawInfo
    {
        /// <summary>
        /// The ports list is stored as the given reference, so the caller should not modify it
        /// afterwards.
        /// </summary>
        public ConfiguredDawInfo(int daw, List<int> ports, DawType protocol)
        {
            DawRegular = daw;
            DawPortNumbers = ports;
            DawProtocol = protocol;
        }

        public int DawRegular { get; }
        public IReadOnlyList<int> DawPortNumbers { get; }
        public DawType DawProtocol { get; }
    }

    public class DawProtocolChangeEventArgs : EventArgs
    {
        public DawProtocolChangeEventArgs(int dawRegular, List<int> dawPorts, DawType dawProtocolType)
        {
            DawRegular = dawRegular;
            DawPorts = dawPorts;
            DawProtocolType = dawProtocolType;
        }

        public int DawRegular { get; }
        public IReadOnlyList<int> DawPorts { get; }
        /// <summary>
        /// Indexes element 0, so it needs at least one port in DawPorts or it throws.
        /// </summary>
        public int FirstDawPort { get { return DawPorts[0]; } }
        public DawType DawProtocolType { get; }
    }

    public class DawProtocolMapper : Singleton<DawProtocolMapper>
    {
        public event EventHandler<DawProtocolChangeEventArgs> DawProtocolChanged;

        private readonly object m_lock = new object();
        /// <summary>
        /// Keyed by the first virtual MIDI port of each DAW, which is also the listener control's
        /// regular; it is used only to detect whether the protocol really changed.
        /// </summary>
        private readonly Dictionary<int, DawType> m_portRegularsToDawTypes = new Dictionary<int, DawType>();
        /// <summary>
        /// Keyed by DAW regular; read by GetDawInfoForDaw and replaced by the display-change
        /// handler.
        /// </summary>
        private readonly Dictionary<int, ConfiguredDawInfo> m_dawInformation = new Dictionary<int, ConfiguredDawInfo>();

        public DawProtocolMapper()
        {
            CreateDawPortConfigControls();
        }

        public DawType GetDawTypeForDaw(int daw)
        {
            // Relies on daw being configured, because an unknown daw makes GetDawInfoForDaw return
            // null.
            return GetDawInfoForDaw(daw).DawProtocol;
        }

        public ConfiguredDawInfo GetDawInfoForDaw(int daw)
        {
            lock (m_lock)
            {
                if (m_dawInformation.TryGetValue(daw, out var info))
                {
                    return info;
                }
                // An unknown DAW regular asserts and then falls through to return null.
                PriroraAssert.Assert(false, $"DAW regular {daw} out of range!");
                return null;
            }
        }

        private void CreateDawPortConfigControls()
        {
            foreach (var daw in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawRegular))
            {
                // Only the first port gets a listener, so a DAW starts with a single-port info,
                // while after a protocol change its info lists the whole port range.
                var dawPort = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(daw).First();
                var listenerCtrl = new EventAssignerControl("DawProtocolMapper.ListenerCtrl", AssignerRegularity.DawPort, dawPort, daw);
                listenerCtrl.DisplayChanged += PortConfigCtrlOnDisplayChanged;
                // Dictionary.Add throws on a repeated key, so every DAW must map to a distinct
                // first port.
                m_portRegularsToDawTypes.Add(dawPort, DawType.NOT_MULTIPLEXED);
                m_dawInformation.Add(daw, new ConfiguredDawInfo(daw, new List<int> { dawPort }, DawType.NOT_MULTIPLEXED));
                // The handler is attached before binding, so the control is already listening when
                // it is assigned to the port's protocol function.
                Assigner.TheAssigner.AssignById(listenerCtrl.Id, new FunctionId(@"DawPortConfiguredProtocol", AssignerRegularity.DawPort, dawPort, 0));
            }
        }

        private void PortConfigCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (sender is EventAssignerControl assControl)
            {
                if (e is EnumValueEventArgs<DawType> typeArgs)
                {
                    // Regular is the DAW port given at creation, while Index carries the DAW
                    // regular.
                    var reg = assControl.Regular;
                    var index = assControl.Index;
                    var newType = typeArgs.EnumValue;
                    List<int> ports;
                    bool doRaiseEvent = false;
                    lock (m_lock)
                    {
                        // The indexer throws if reg is not one of the first ports registered in
                        // CreateDawPortConfigControls.
                        var oldType = m_portRegularsToDawTypes[reg];
                        ports = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(index).ToList();
                        // Receiving the same type again leaves both maps untouched and raises no
                        // event.
                        doRaiseEvent = oldType != newType;
                        if (doRaiseEvent)
                        {
                            m_portRegularsToDawTypes[reg] = newType;
                            m_dawInformation[index] = new ConfiguredDawInfo(index, ports, newType);
                        }
                    }
                    if (doRaiseEvent)
                    {
                        // Invoked outside the lock, so handlers run without holding m_lock.
                        DawProtocolChanged?.Invoke(this, new DawProtocolChangeEventArgs(index, ports, newType));
                    }
                }
            }
        }
    }
}
