/*
 * Handles note-on messages arriving from the DAW. The note number is mapped through the shared
 * lookup to a control message and index, the velocity becomes an LED state, and both go to the
 * handler's action dispatch. When an action handler is installed on a master handler, timecode and
 * bar/beat callbacks from the timecode processor are registered as well.
 */
namespace PRIRORA.DawControl
{
    using System;
    using System.Diagnostics;
    using PRIRORA.MidiUtilsLib;
    using PRIRORA.Severity;

    public class McuNoteOnMessageProcessor
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("McuNoteOnMessageProcessor", SourceLevels.Warning);

        private readonly DawProtocolHandler m_handler;
        private readonly McuNoteOnMidiCodeLookup m_midiCodeLookup;
        private readonly McuTimecodeMessageProcessor m_timecodeMessageProcessor;

        public McuNoteOnMessageProcessor(DawProtocolHandler handler, McuNoteOnMidiCodeLookup midiCodeLookup, McuTimecodeMessageProcessor timecodeProcessor)
        {
            m_handler = handler;
            m_midiCodeLookup = midiCodeLookup;
            m_timecodeMessageProcessor = timecodeProcessor;
            // Callback registration is deferred to this event, so nothing is registered until the
            // handler raises it.
            m_handler.DawActionHandlerInstalled += this.OnDawActionHandlerInstalled;
        }

        private void OnDawActionHandlerInstalled(object sender, EventArgs e)
        {
            // Non-master handlers never get the timecode callbacks; both are registered on index
            // 0.
            if (m_handler.IsMaster)
            {
                m_handler.RegisterCallback(DawControlMessage.SiTimecode, 0, new ValueCallback(m_timecodeMessageProcessor.ProcessSmpteNoteOnLedData));
                m_handler.RegisterCallback(DawControlMessage.SiBarBeats, 0, new ValueCallback(m_timecodeMessageProcessor.ProcessBarBeatNoteOnLedData));
            }
        }

        public void ProcessNoteOn(int note, int velocity)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "ProcessNoteOn called with note={0:x} vel={1:x}", note, velocity);

            // Velocity is mapped before the lookup, so even an unknown note has its velocity
            // evaluated.
            LedDawControlValue val = GetLedValueFromVelocity(velocity);
            ControlMessageAndIndex msgAndIndex = m_midiCodeLookup.GetControlMessageForNoteOnValue(note);
            if (msgAndIndex != null)
            {
                this.m_handler.InvokeActionHandler(msgAndIndex.MessageType, msgAndIndex.Index, val);
            }
            else
            {
                // Notes missing from the lookup are logged and dropped; no action is invoked.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"ProcessNoteOn could not find valid handler parameters for note={note:x} vel={velocity:x}");
            }
        }

        /// <summary>
        /// Velocity 1 gives flash, zero or negative gives off, and anything else gives on, so 2 and
        /// 0x7f both light the LED.
        /// </summary>
        private static LedDawControlValue GetLedValueFromVelocity(int velocity)
        {
            switch (velocity)
            {
                case 1:
                    return LedDawControlValue.LedFlash;
                case int n when n <= 0:
                    return LedDawControlValue.LedOff;
                default:
                    return LedDawControlValue.LedOn;
            }
        }
    }
}
