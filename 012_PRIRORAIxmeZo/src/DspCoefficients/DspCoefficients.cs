/*
 * Represents DSP coefficients that a caller can set, each identified by a number and index and
 * tied to one DspConnection. Every coefficient records the value it was asked to send before
 * building the matching update message and handing it to SendMessageIfReady, so a value given
 * while the DSP is not ready is dropped on the wire but kept locally, and ResendLastValue can send
 * it again later. CoefficientIdentity gives value equality over number and index, and the
 * extension methods send one value to each coefficient in a list.
 */
using System.Collections.Generic;
using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspCoefficientMessages;
using PRIRORA.UtilsLib;

namespace PRIRORA.IxmeZo.DspCoefficients
{
    public class BoolDspCoefficient : DspCoefficient
    {
        /// <summary>
        /// Defaults to false, so ResendLastValue before any send sends false.
        /// </summary>
        private bool m_lastValue;

        public BoolDspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId) : base(dspConnection, coefficientId)
        {
        }

        public void SendCoefficient(bool value)
        {
            // Recorded before the ready check in SendMessageIfReady, so it survives a dropped
            // message.
            m_lastValue = value;
            var boolCoefficientDspMessage = new BoolCoefficientDspMessage(CoefficientId.Number, CoefficientId.Index, value);
            DspConnection.SendMessageIfReady(boolCoefficientDspMessage);
        }

        public override void ResendLastValue()
        {
            SendCoefficient(m_lastValue);
        }
    }

    /// <summary>
    /// Immutable pair of number and index, with value equality usable as a dictionary key.
    /// </summary>
    public class CoefficientIdentity
    {
        public ushort Number { get; }
        public ushort Index { get; }

        public CoefficientIdentity(ushort number, ushort index)
        {
            Number = number;
            Index = index;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CoefficientIdentity);
        }

        public bool Equals(CoefficientIdentity ci)
        {
            if (ReferenceEquals(ci, null))
            {
                return false;
            }
            if (ReferenceEquals(this, ci))
            {
                return true;
            }
            // Instances of different runtime types never compare equal, even with the same number
            // and index.
            if (GetType() != ci.GetType())
            {
                return false;
            }
            return Number == ci.Number && Index == ci.Index;
        }

        public override int GetHashCode()
        {
            // XOR of the two fields: (1, 2) and (2, 1) both give 3, and (5, 5) gives 0; such
            // collisions are settled by Equals.
            return Number ^ Index;
        }

        public static bool operator ==(CoefficientIdentity left, CoefficientIdentity right)
        {
            // Two nulls are equal, a null and a non-null are not, and the right side may be null
            // because Equals handles it.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(CoefficientIdentity left, CoefficientIdentity right)
        {
            return !(left == right);
        }
    }

    public abstract class DspCoefficient
    {
        public CoefficientIdentity CoefficientId { get; }
        protected DspConnection DspConnection { get; }

        protected DspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId)
        {
            DspConnection = dspConnection;
            CoefficientId = coefficientId;
        }

        public abstract void ResendLastValue();
    }

    /// <summary>
    /// Each method sends in list order and sends nothing for an empty list.
    /// </summary>
    public static class DspCoefficientExtensions
    {
        public static void SendCoefficient(this IReadOnlyList<BoolDspCoefficient> dspCoefficients, bool value)
        {
            foreach (BoolDspCoefficient dspCoefficient in dspCoefficients)
            {
                dspCoefficient.SendCoefficient(value);
            }
        }

        public static void SendCoefficient(this IReadOnlyList<LinearGainDspCoefficient> dspCoefficients, double value)
        {
            foreach (LinearGainDspCoefficient dspCoefficient in dspCoefficients)
            {
                dspCoefficient.SendCoefficient(value);
            }
        }

        public static void SendCoefficient(this IReadOnlyList<SelectionDspCoefficient> dspCoefficients, ushort value)
        {
            foreach (SelectionDspCoefficient dspCoefficient in dspCoefficients)
            {
                dspCoefficient.SendCoefficient(value);
            }
        }
    }

    public class LinearGainDspCoefficient : DspCoefficient
    {
        /// <summary>
        /// The double is kept rather than the converted uint, so each resend repeats the
        /// conversion.
        /// </summary>
        private double m_lastValue;

        public LinearGainDspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId) : base(dspConnection, coefficientId)
        {
        }

        public void SendCoefficient(double value)
        {
            m_lastValue = value;
            // The uint produced here is what goes into the message; the 25 is passed to
            // QNumberConversion unchanged on every send.
            uint qformatUintValue = QNumberConversion.ToQFormatUint(m_lastValue, 25);
            var gaindspCoefficientMessage = new LinearGainCoefficientDspMessage(CoefficientId.Number, CoefficientId.Index, qformatUintValue);
            DspConnection.SendMessageIfReady(gaindspCoefficientMessage);
        }

        public override void ResendLastValue()
        {
            SendCoefficient(m_lastValue);
        }
    }

    public class SelectionDspCoefficient : DspCoefficient
    {
        /// <summary>
        /// Defaults to 0 until the first send.
        /// </summary>
        private ushort m_lastValue;

        public SelectionDspCoefficient(DspConnection dspConnection, CoefficientIdentity coefficientId) : base(dspConnection, coefficientId)
        {
        }

        public void SendCoefficient(ushort selection)
        {
            m_lastValue = selection;
            var selectionDspCoefficientMessage = new SelectionCoefficientDspMessage(CoefficientId.Number, CoefficientId.Index, selection);
            DspConnection.SendMessageIfReady(selectionDspCoefficientMessage);
        }

        public override void ResendLastValue()
        {
            SendCoefficient(m_lastValue);
        }
    }
}
