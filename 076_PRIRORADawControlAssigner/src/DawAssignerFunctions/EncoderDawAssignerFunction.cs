using System.Collections.Generic;
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A DAW encoder (V-Pot, jog wheel, scroll): turns of the surface encoder go to the DAW as
    /// step counts, and the ring position the DAW sends back is shown on the encoder's ring.
    /// </summary>
    public class EncoderDawAssignerFunction : DawAssignerFunction
    {
        private readonly object m_stepsLock = new object();
        private readonly DawControlMessage m_dawControlMessage;
        private readonly double m_stepsPerDetent;
        /// <summary>
        /// The part of a step a slowed encoder has turned but not yet sent.
        /// </summary>
        private double m_unsentSteps;

        /// <param name="ouputBehaviour">Overrides the protocol's choice of ports for the steps.</param>
        /// <param name="inputBehaviour">Overrides the protocol's choice of ports for the ring.</param>
        /// <param name="outputMultiply">Scales the steps sent: 0.1 sends a tenth of the turn.</param>
        /// <param name="resolution">DAW steps per detent of the surface encoder.</param>
        public EncoderDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage,
                                          OutgoingMessagePortBehaviour? ouputBehaviour = null, IncomingMessagePortBehaviour? inputBehaviour = null,
                                          double outputMultiply = 1.0, int resolution = 1)
            : base(functionId, DisplayAs.DisplayAsDawEncoder, legends, DawLedRingValueEventArgs.Off, new[] { dawControlMessage },
                   outputBehaviour: ouputBehaviour, inputBehaviour: inputBehaviour)
        {
            m_dawControlMessage = dawControlMessage;
            m_stepsPerDetent = outputMultiply * resolution;
        }

        protected DawControlMessage DawControlMessage => m_dawControlMessage;

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is DeltaValueEventArgs delta && delta.MinDeltaValue > 0)
            {
                int steps;
                lock (m_stepsLock)
                {
                    m_unsentSteps += (double)delta.DeltaValue / delta.MinDeltaValue * m_stepsPerDetent;
                    steps = (int)Math.Truncate(m_unsentSteps);
                    m_unsentSteps -= steps;
                }
                if (steps != 0)
                {
                    SendSteps(steps);
                }
            }
        }

        /// <summary>
        /// Sends a turn of the given number of steps, negative to the left.
        /// </summary>
        protected virtual void SendSteps(int steps)
        {
            SendToDaw(m_dawControlMessage, new IntDawControlValue(steps));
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
    /// An encoder whose DAW takes one step at a time: a turn of several steps is sent as that many
    /// single steps.
    /// </summary>
    public class SteppedEncoderDawAssignerFunction : EncoderDawAssignerFunction
    {
        public SteppedEncoderDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage, int resolution = 1)
            : base(functionId, legends, dawControlMessage, resolution: resolution)
        {
        }

        protected override void SendSteps(int steps)
        {
            var step = new IntDawControlValue(Math.Sign(steps));
            for (int i = 0; i < Math.Abs(steps); i++)
            {
                SendToDaw(DawControlMessage, step);
            }
        }
    }
}
