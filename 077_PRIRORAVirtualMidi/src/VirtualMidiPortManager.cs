using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Holds the program's virtual MIDI ports by number. The ports are made at the program's start
    /// for the platform it runs on (040's Virtual MIDI step); until then there are none.
    /// </summary>
    public class VirtualMidiPortManager : Singleton<VirtualMidiPortManager>
    {
        private readonly object m_portsLock = new object();
        private readonly Dictionary<int, IVirtualMidiPort> m_ports = new Dictionary<int, IVirtualMidiPort>();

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
