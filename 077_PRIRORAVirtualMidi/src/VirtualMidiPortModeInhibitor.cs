using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.VirtualMidi
{
    /// <summary>
    /// Shared by all the virtual MIDI ports: a port changes its mode (reset, or a new protocol
    /// attached) only through it, so changes are made one at a time, and only into a mode the
    /// ports know.
    /// </summary>
    public sealed class VirtualMidiPortModeInhibitor
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(VirtualMidiPortModeInhibitor), SourceLevels.Warning);

        private readonly object m_modeChangeLock = new object();

        /// <summary>
        /// Runs the change under the shared lock; false, with nothing changed, for a mode the
        /// ports do not have.
        /// </summary>
        public bool TryChangeMode(int portNum, MidiPortMode newMode, Action change)
        {
            if (!Enum.IsDefined(typeof(MidiPortMode), newMode))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Port {portNum}: mode {newMode} refused.");
                return false;
            }

            lock (m_modeChangeLock)
            {
                change();
            }
            return true;
        }
    }
}
