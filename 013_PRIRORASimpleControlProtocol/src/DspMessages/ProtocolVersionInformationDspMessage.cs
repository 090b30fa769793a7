using PRIRORA.Severity;
using System;
using System.Diagnostics;

namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   /// <summary>
   /// This message:
   /// Communicates the version of the SCP itself. The version is communicated using a
   /// major version followed by a minor version.
   /// </summary>
   /// <remarks>
   /// Version 1.0 of the simple control protocol specifies that this will be sent from the DSP
   /// in response to a CPU REQUEST_PROTOCOL_VERSION message. Version 1.0 defines a
   /// PROTOCOL_VERSION_INFORMATION as two uint16t sized numbers. The first is a major
   /// version number, the second a minor version number.
   /// </remarks>
   internal class ProtocolVersionInformationDspMessage : DspMessage
   {
      private const DspMessageCodes MessageCode = DspMessageCodes.PROTOCOL_VERSION_INFORMATION;

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ProtocolVersionInformationDspMessage), SourceLevels.Information);

      #region Properties
      public int MajorVersion { get; }
      public int MinorVersion { get; }
      #endregion


      #region Constructor
      public ProtocolVersionInformationDspMessage(byte[] buffer)
         : base(buffer)
      {
         // Read in order after the code: the major version at byte 2, then the minor version at
         // byte 4.
         MajorVersion = BufferBinaryReader.ReadUInt16();
         MinorVersion = BufferBinaryReader.ReadUInt16();
      }
      #endregion

      #region Message Creator Declarations
      static ProtocolVersionInformationDspMessage()
      {
         DspMessageFactory.RegisterCreator(
             DspMessageCodes.PROTOCOL_VERSION_INFORMATION,
             Create);
      }

      /// <summary>
      /// Empty body: calling it runs the static constructor, which registers the creator.
      /// </summary>
      public static void Initialise()
      {
         
      }

      /// <summary>
      /// The size is checked before construction so that the reads cannot run past the end. Exactly
      /// 6 bytes are accepted.
      /// </summary>
      private static ProtocolVersionInformationDspMessage Create(byte[] buffer)
      {
         if (!MessageCode.ValidMessageSize(buffer.Length))
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {MessageCode.MinMessageSize()} bytes but got {buffer.Length} bytes.");
            return null;
         }
         return new ProtocolVersionInformationDspMessage(buffer);
      }
      #endregion
   }
}
