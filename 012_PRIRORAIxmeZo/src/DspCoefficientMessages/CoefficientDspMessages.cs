/*
 * Builds the coefficient update messages sent to the DSP, one class for each value kind. Size and
 * serialization both run as a chain through the base classes: each override adds its own payload
 * size before passing sizeSoFar to the base, and writes the base fields before its own. A bool
 * update therefore lays out the DspMessage part, then coefficient number and index (two bytes
 * each, little-endian, as BinaryWriter writes them), then one byte of value, adding 1 + 2 + 2 = 5
 * bytes to the DspMessage size.
 */
using System.IO;
using PRIRORA.IxmeZo.DspMessages;

namespace PRIRORA.IxmeZo.DspCoefficientMessages
{
    public class BoolCoefficientDspMessage : CoefficientDspMessage
    {
        private readonly bool m_value;

        public BoolCoefficientDspMessage(ushort coefficientNumber, ushort coefficientIndex, bool value) : base(DspMessageCodes.COEFFICIENT_UPDATE_BOOL, coefficientNumber, coefficientIndex)
        {
            m_value = value;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // sizeof(bool) is 1, matching the single byte BinaryWriter.Write(bool) produces.
            return base.GetMessageSize(sizeSoFar + sizeof(bool));
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_value);
        }
    }

    /// <summary>
    /// Shared header for coefficient updates: number and index, which subclasses must keep ahead of
    /// their value by calling the base first.
    /// </summary>
    public abstract class CoefficientDspMessage : DspMessage
    {
        private readonly ushort m_coefficientNumber;
        private readonly ushort m_coefficientIndex;

        protected CoefficientDspMessage(DspMessageCodes messageCode, ushort coefficientNumber, ushort coefficientIndex) : base(messageCode)
        {
            m_coefficientNumber = coefficientNumber;
            m_coefficientIndex = coefficientIndex;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // Adds 4 bytes for the two ushort fields written by FillMessageBuffer.
            return base.GetMessageSize(sizeSoFar + sizeof(ushort) + sizeof(ushort));
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            // The base is written first, so the number and index follow its fields and come before
            // any subclass value.
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_coefficientNumber);
            binaryWriter.Write(m_coefficientIndex);
        }
    }

    public class LinearGainCoefficientDspMessage : CoefficientDspMessage
    {
        private readonly uint m_linearGainCoefficientValue;

        public LinearGainCoefficientDspMessage(ushort coefficientNumber, ushort coefficientIndex, uint linearGain) : base(DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, coefficientNumber, coefficientIndex)
        {
            m_linearGainCoefficientValue = linearGain;
        }

        /// <summary>
        /// Adds 4 bytes, for a total of 8 over the DspMessage size.
        /// </summary>
        protected override int GetMessageSize(int sizeSoFar)
        {
            return base.GetMessageSize(sizeSoFar + sizeof(uint));
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            // The already-converted uint is written as is; no conversion happens here.
            binaryWriter.Write(m_linearGainCoefficientValue);
        }
    }

    public class SelectionCoefficientDspMessage : CoefficientDspMessage
    {
        private readonly ushort m_selection;

        public SelectionCoefficientDspMessage(ushort coefficientNumber, ushort coefficientIndex, ushort selection) : base(DspMessageCodes.COEFFICIENT_UPDATE_SELECTION, coefficientNumber, coefficientIndex)
        {
            m_selection = selection;
        }

        protected override int GetMessageSize(int sizeSoFar)
        {
            // Adds 2 bytes, for a total of 6 over the DspMessage size.
            return base.GetMessageSize(sizeSoFar + sizeof(ushort));
        }

        protected override void FillMessageBuffer(BinaryWriter binaryWriter)
        {
            base.FillMessageBuffer(binaryWriter);
            binaryWriter.Write(m_selection);
        }
    }
}
