using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Holds the program's virtual MIDI ports by number.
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
