/*
 * Carries the parameter number and index shared by every parameter message: outgoing messages take
 * them from constructor arguments, while received ones read them from the buffer after the base
 * fields. Subclasses append their payload after these two ushorts.
 */
using PRIRORA.SimpleControlProtocol.DspMessages;

namespace PRIRORA.SimpleControlProtocol.DspParameterMessages
{
	public abstract class ParameterDspMessage : DspMessage
	{
		protected ParameterDspMessage(DspMessageCodes messageCode, ushort parameterNumber, ushort parameterIndex) :
			base(messageCode)
		{
			ParameterNumber = parameterNumber;
			ParameterIndex = parameterIndex;
		}

		protected ParameterDspMessage(byte[] buffer) : base(buffer)
		{
			// Number is read before index, matching the write order in FillMessageBuffer.
			ParameterNumber = BufferBinaryReader.ReadUInt16();
			ParameterIndex = BufferBinaryReader.ReadUInt16();
		}

		public ushort ParameterNumber { get; }

		public ushort ParameterIndex { get; }

		protected override int GetMessageSize(int sizeSoFar)
		{
			// Adds 4 bytes to the subclass total, so an int payload of 4 reaches the base as 8.
			return base.GetMessageSize(sizeSoFar + sizeof(ushort) + sizeof(ushort));
		}

		protected override void FillMessageBuffer(System.IO.BinaryWriter binaryWriter)
		{
			base.FillMessageBuffer(binaryWriter);
			binaryWriter.Write(ParameterNumber);
			binaryWriter.Write(ParameterIndex);
		}
	}
}
