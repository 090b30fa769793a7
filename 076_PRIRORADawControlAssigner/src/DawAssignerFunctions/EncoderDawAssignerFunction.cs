using System.Collections.Generic;
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A DAW encoder (V-Pot, jog wheel, scroll): turns of the surface encoder go to the DAW as
    /// deltas in the encoder's counts, of which the HUI and MCU protocols send a quarter as steps,
    /// and the ring position the DAW sends back is shown on the encoder's ring. Counts that do not
    /// make a whole step yet are kept for the next turn.
    /// </summary>
    public class EncoderDawAssignerFunction : DawAssignerFunction
    {
        /// <summary>
        /// The counts of one DAW step.
        /// </summary>
        protected const int DawStepDelta = 4;

        private readonly object m_deltaLock = new object();
        private readonly DawControlMessage m_dawControlMessage;
        private readonly double m_deltaScale;
        /// <summary>
        /// The counts turned but not yet sent.
        /// </summary>
        private double m_unsentDelta;

        /// <param name="ouputBehaviour">Overrides the protocol's choice of ports for the deltas.</param>
        /// <param name="inputBehaviour">Overrides the protocol's choice of ports for the ring.</param>
        /// <param name="outputMultiply">Scales the deltas sent: 0.1 sends a tenth of the turn.</param>
        /// <param name="resolution">Multiplies the deltas sent: 2 turns the DAW twice as fast.</param>
        public EncoderDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage,
                                          OutgoingMessagePortBehaviour? ouputBehaviour = null, IncomingMessagePortBehaviour? inputBehaviour = null,
                                          double outputMultiply = 1.0, int resolution = 1)
            : base(functionId, DisplayAs.DisplayAsDawEncoder, legends, DawLedRingValueEventArgs.Off, new[] { dawControlMessage },
                   outputBehaviour: ouputBehaviour, inputBehaviour: inputBehaviour)
        {
            m_dawControlMessage = dawControlMessage;
            m_deltaScale = outputMultiply * resolution;
        }

        protected DawControlMessage DawControlMessage => m_dawControlMessage;

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is DeltaValueEventArgs delta)
            {
                int deltaToSend;
                lock (m_deltaLock)
                {
                    m_unsentDelta += delta.DeltaValue * m_deltaScale;
                    deltaToSend = (int)Math.Truncate(m_unsentDelta / DawStepDelta) * DawStepDelta;
                    m_unsentDelta -= deltaToSend;
                }
                if (deltaToSend != 0)
                {
                    SendDelta(deltaToSend);
                }
            }
        }

        /// <summary>
        /// Sends a turn, negative to the left.
        /// </summary>
        protected virtual void SendDelta(int delta)
        {
            SendToDaw(m_dawControlMessage, new IntDawControlValue(delta));
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is IntDawControlValue ring)
            {
                SendToDisplays(new DawLedRingValueEventArgs(ring.Value));
            }
        }

        protected override void CollatePrepareData()
        {
            PrepareData ??= new DeltaPrepareEventArgs();
            base.CollatePrepareData();
        }
    }

    /// <summary>
    /// An encoder whose DAW takes one step at a time: a turn is sent as single steps.
    /// </summary>
    public class SteppedEncoderDawAssignerFunction : EncoderDawAssignerFunction
    {
        public SteppedEncoderDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage, int resolution = 1)
            : base(functionId, legends, dawControlMessage, resolution: resolution)
        {
        }

        protected override void SendDelta(int delta)
        {
            int steps = delta / DawStepDelta;
            var step = new IntDawControlValue(Math.Sign(steps) * DawStepDelta);
            for (int i = 0; i < Math.Abs(steps); i++)
            {
                SendToDaw(DawControlMessage, step);
            }
        }
    }
}
