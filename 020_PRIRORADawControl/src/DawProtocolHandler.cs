using System;
using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// One DAW control protocol on one MIDI port. The MIDI handler of the port calls the Receive
    /// methods; the subclass decodes them into DawControlMessages and passes each one to the
    /// installed action handler through InvokeActionHandler. The other way, SendMessageToDaw has
    /// the subclass encode a message and sends it on the port.
    /// </summary>
    public abstract class DawProtocolHandler : IMidiInterface
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawProtocolHandler), SourceLevels.Warning);

        /// <summary>
        /// Strips per port: a HUI or MCU unit (or extender) has eight.
        /// </summary>
        public const int NumPortChannels = 8;

        private IDawActionHandler m_dawActionHandler;

        /// <summary>
        /// The interface that owns this handler and its connection manager.
        /// </summary>
        public IDawControlInterface Controller { get; protected set; }

        /// <summary>
        /// True for the first port of a DAW: the one that takes the centre section (timecode,
        /// assignment display).
        /// </summary>
        public bool IsMaster { get; protected set; }

        public MidiHandler MidiHandler { get; set; }

        /// <summary>
        /// Raised when an action handler is installed, so parts of the handler can register their
        /// own callbacks with it.
        /// </summary>
        public event EventHandler DawActionHandlerInstalled;

        /// <summary>
        /// Receives the messages decoded from the DAW. Until one is installed they are dropped.
        /// </summary>
        public IDawActionHandler DawActionHandler
        {
            get => m_dawActionHandler;
            set
            {
                m_dawActionHandler = value;
                if (value != null)
                    DawActionHandlerInstalled?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Passes a message decoded from the DAW to the action handler, with the port behaviour of
        /// this protocol for that message.
        /// </summary>
        public void InvokeActionHandler(DawControlMessage msg, int portChan, DawControlValue value)
        {
            IDawActionHandler handler = m_dawActionHandler;
            if (handler == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "No action handler for {0} on port channel {1}.", msg, portChan);
                return;
            }

            handler.ExecuteAction(msg, portChan, value, GetIncomingMessagePortBehaviour(msg));
        }

        /// <summary>
        /// Registers a callback for a message with the installed action handler, with no port
        /// behaviour of its own.
        /// </summary>
        public void RegisterCallback(DawControlMessage msg, int portChan, ValueCallback valueCallback)
        {
            IDawActionHandler handler = m_dawActionHandler;
            if (handler == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RegisterCallback for {0}: no action handler installed.", msg);
                return;
            }

            handler.RegisterCallback(msg, portChan, valueCallback, null);
        }

        /// <summary>
        /// Encodes the message and sends it to the DAW. Returns whether the DAW is expected to
        /// answer with a tally (null when the message could not be sent or nothing is known).
        /// </summary>
        public bool? SendMessageToDaw(int channel, DawControlMessage msg, DawControlValue value)
        {
            return SendMessageToDaw(channel, msg, value, out _);
        }

        /// <summary>
        /// As above; valueForTally is the value the tally will carry when it differs from the value
        /// sent (a fader gain rounded to the DAW's fader steps), else null.
        /// </summary>
        public bool? SendMessageToDaw(int channel, DawControlMessage msg, DawControlValue value, out DawControlValue valueForTally)
        {
            SendMessage(channel, msg, value, out bool? tallyExpected, out valueForTally);
            return tallyExpected;
        }

        protected abstract void SendMessage(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected, out DawControlValue valueForTally);

        /// <summary>
        /// Sends on the port of this handler; with no port configured the sequence is dropped.
        /// </summary>
        protected void SendMidiSequenceToPort(MidiSequence midiSequence)
        {
            MidiHandler midiHandler = MidiHandler;
            if (midiHandler == null)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "No MIDI port to send {0} on.", midiSequence);
                return;
            }

            midiHandler.SendMidiSequence(midiSequence);
        }

        public abstract OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg);

        public abstract IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg);

        /// <summary>
        /// A V-Pot ring byte from the DAW: bits 0-5 give the ring (mode and position), passed on
        /// with the pot's message; bit 6 is the single LED under the ring, passed on as an LED
        /// state with the LED's message.
        /// </summary>
        internal void UpdateVPotLeds(int portChan, byte value, DawControlMessage potMessage, DawControlMessage ledMessage)
        {
            InvokeActionHandler(potMessage, portChan, new IntDawControlValue(value & 0x3F));
            InvokeActionHandler(ledMessage, portChan, (value & 0x40) != 0 ? LedDawControlValue.LedOn : LedDawControlValue.LedOff);
        }

        #region IMidiInterface: the protocols override the messages they use
        public virtual void ReceiveNoteOn(int channel, int note, int velocity)
        {
        }

        public virtual void ReceiveNoteOff(int channel, int note, int velocity)
        {
        }

        public virtual void ReceiveAfterTouch(int channel, int note, int pressure)
        {
        }

        public virtual void ReceiveController(int channel, int controller, int value)
        {
        }

        public virtual void ReceivePitchWheel(int channel, int controller, int value)
        {
        }

        public virtual void ReceiveChannelPressure(int channel, int value)
        {
        }

        public virtual void ReceiveQuarterFrame(byte[] data)
        {
        }

        public virtual void ReceiveRealtimeSystemExclusive(byte[] data)
        {
        }

        public virtual void ReceiveDawSystemExclusive(byte[] data)
        {
        }
        #endregion
    }
}
