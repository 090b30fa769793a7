/*
 * Maps each control-surface port to the full list of virtual MIDI ports on its layer, and uses
 * that map to say which ports share a DAW and which port is the master. Port resets and port
 * configuration are handed to the matching virtual MIDI port. Function blocks are registered per
 * port. Reconfiguring a port first moves it to the Generic DAW type, then resets each registered
 * block for that port to its defaults, and only then applies the requested DAW type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.DawControlAssigner;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualMidi;

namespace PRIRORA.ControlRoomCore.Daw
{
    public class ControlRoomDawControlManager : DawControlManager
    {
        /// <summary>
        /// Keyed by each port regular with Ethernet. Each value is the whole port range of that
        /// port's layer, so every port on one layer maps to an equal list whose first entry is the
        /// master.
        /// </summary>
        private readonly Dictionary<int, IReadOnlyList<int>> m_portRangeDictionary = new Dictionary<int, IReadOnlyList<int>>();
        private readonly Dictionary<int, List<PerPortDawAssignerFunctionBlock>> m_functionBlocksForPort = new Dictionary<int, List<PerPortDawAssignerFunctionBlock>>();
        /// <summary>
        /// Guards only m_functionBlocksForPort. The port range dictionary is filled once in the
        /// constructor and is only read after that.
        /// </summary>
        private readonly object m_functionBlocksLock = new object();

        /// <summary>
        /// Null when the base singleton is some other DawControlManager subtype, because the cast
        /// uses as.
        /// </summary>
        public static ControlRoomDawControlManager TheControlRoomDawControlManager => TheDawControlManager as ControlRoomDawControlManager;

        public ControlRoomDawControlManager()
        {
            new DawControlManagerTermCommands(this);

            CreatePortRangeDictionary();
        }

        protected override bool TryResetPort(int portNum, MidiPortMode mode)
        {
            // Returns false with an error trace when no virtual MIDI port exists for the number;
            // otherwise it returns the port's own result.
            if (VirtualMidiPortManager.Instance.TryGetVirtualMidiPort(portNum, out IVirtualMidiPort port))
            {
                return port.TryResetPort(mode);
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to get VirtualMidiPort for port {portNum}.");
            return false;
        }

        protected override bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface)
        {
            if (VirtualMidiPortManager.Instance.TryGetVirtualMidiPort(portNum, out IVirtualMidiPort port))
            {
                return port.TryConfigurePort(newMode, midiInterface);
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Failed to get VirtualMidiPort for port {portNum}.");
            return false;
        }
        private void CreatePortRangeDictionary()
        {
            foreach (int portRegular in AssignerRegularity.ControlSurfaceportsWithEthernet.AllRegulars())
            {
                // The round trip from port to layer to layer range gives the whole layer for any
                // member: if a layer covered 4, 5, 6 and 7, port 6 would map to that list. Add
                // throws if a regular repeats.
                IEnumerable<int> ports = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayer(LayerToVirtualMidiPortMapper.GetLayerForVirtualMidiPort(portRegular));
                m_portRangeDictionary.Add(portRegular, ports.ToList());
            }
        }

        public override bool GetIsMasterPort(int portNum)
        {
            if (IsValidPortNumber(portNum))
            {
                // Master means first in its layer range. With a range of 4, 5, 6, 7, port 4 is the
                // master and port 5 is not.
                return m_portRangeDictionary[portNum][MasterPortIndex] == portNum;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, $"GetIsMasterPort: Bad port number {portNum}");
            return false;
        }

        public override IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum)
        {
            IReadOnlyList<int> portsOnSameDaw;
            if (m_portRangeDictionary.TryGetValue(portNum, out IReadOnlyList<int> ports))
            {
                // Make defensive copy.
                portsOnSameDaw = ports.ToList();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetAllPortsOnSameDawAsPort: Invalid origin port number {0}", portNum);
                // An unknown port is treated as a DAW of its own, so callers still get a non-empty
                // list holding just that port.
                portsOnSameDaw = new[] { portNum };
            }
            return portsOnSameDaw;
        }

        public void RegisterDawFunctionBlock(int portNum, PerPortDawAssignerFunctionBlock functionBlock)
        {
            lock (m_functionBlocksLock)
            {
                if (!m_functionBlocksForPort.TryGetValue(portNum, out List<PerPortDawAssignerFunctionBlock> functionBlocksForPort))
                {
                    functionBlocksForPort = new List<PerPortDawAssignerFunctionBlock>();
                    m_functionBlocksForPort[portNum] = functionBlocksForPort;
                }
                // A block registered twice is stored twice and is therefore reset twice.
                functionBlocksForPort.Add(functionBlock);
            }
        }

        public void ConfigurePortForDawType(int portNum, DawType dawType, bool useHandshaking)
        {
            // Switching to Generic with handshaking first means the resets below run while the
            // port has no specific DAW type set.
            SetPortDawType(portNum, DawType.Generic, true);

            PerPortDawAssignerFunctionBlock[] functionBlocksForPort = Array.Empty<PerPortDawAssignerFunctionBlock>();
            lock (m_functionBlocksLock)
            {
                if (m_functionBlocksForPort.TryGetValue(portNum, out List<PerPortDawAssignerFunctionBlock> functionBlocks))
                {
                    // Copying under the lock lets the resets run without holding it, so a
                    // registration made during a reset cannot change the list being enumerated.
                    functionBlocksForPort = functionBlocks.ToArray();
                }
            }
            foreach (PerPortDawAssignerFunctionBlock functionBlock in functionBlocksForPort)
            {
                functionBlock.ResetAllDawFunctionsToDefault();
            }

            // The caller's DAW type and handshaking choice are applied only after every block has
            // been reset.
            SetPortDawType(portNum, dawType, useHandshaking);
        }

        private const int MasterPortIndex = 0; // Index into per-DAW port number array.
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ControlRoomDawControlManager), SourceLevels.Warning);
    }
}
