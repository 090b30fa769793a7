using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Holds the program's virtual MIDI ports by number. The ports are made at the program's start
    /// for the platform it runs on (040's Virtual MIDI step): one for every DAW control MIDI port,
    /// by the creator set for the platform. Until then there are none.
    /// </summary>
    public class VirtualMidiPortManager : Singleton<VirtualMidiPortManager>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(VirtualMidiPortManager), SourceLevels.Information);

        private readonly object m_portsLock = new object();
        private readonly Dictionary<int, IVirtualMidiPort> m_ports = new Dictionary<int, IVirtualMidiPort>();

        /// <summary>
        /// Makes one port from its label, its number and the mode inhibitor all ports share.
        /// </summary>
        private Func<string, int, VirtualMidiPortModeInhibitor, IVirtualMidiPort> m_portCreator;

        public void SetVirtualMidiPortCreator(Func<string, int, VirtualMidiPortModeInhibitor, IVirtualMidiPort> portCreator)
        {
            m_portCreator = portCreator;
        }

        /// <summary>
        /// Makes the port of every DAW control MIDI port number that has none yet. The creator
        /// must have been set; what it throws (a missing driver) reaches the caller.
        /// </summary>
        public void CreateVirtualMidiPorts(VirtualMidiPortModeInhibitor portModeInhibitor)
        {
            PriroraAssert.Assert(m_portCreator != null, "CreateVirtualMidiPorts: no port creator was set.");
            foreach (int portNum in AssignerRegularity.PerDawControlMidiPort.AllRegulars())
            {
                lock (m_portsLock)
                {
                    if (m_ports.ContainsKey(portNum))
                    {
                        continue;
                    }
                }

                IVirtualMidiPort port = m_portCreator(GetPortLabel(portNum), portNum, portModeInhibitor);
                lock (m_portsLock)
                {
                    m_ports[portNum] = port;
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Created virtual MIDI port {portNum} \"{GetPortLabel(portNum)}\".");
            }
        }

        /// <summary>
        /// The name the DAW shows for the port, e.g. "ControlRoomCore 5".
        /// </summary>
        public static string GetPortLabel(int portNum) => $"ControlRoomCore {portNum}";

        /// <summary>
        /// False, with port null, for a number that has no port.
        /// </summary>
        public bool TryGetVirtualMidiPort(int portNum, out IVirtualMidiPort port)
        {
            lock (m_portsLock)
            {
                return m_ports.TryGetValue(portNum, out port);
            }
        }
    }
}
