/*
 * Parses the DSP's reply carrying its major and minor version, and registers this parser with the
 * message factory.
 */
using PRIRORA.Severity;
using System.Diagnostics;

namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   /// <summary>
   /// This message:
   /// Communicates the DSP version. This consists of a major version followed by a
   /// minor version.
   /// </summary>
   internal class DspVersionInformationDspMessage : DspMessage
   {
      private const DspMessageCodes MessageCode = DspMessageCodes.DSP_VERSION_INFORMATION;

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspVersionInformationDspMessage), SourceLevels.Information);

      #region Properties
      public int MajorVersion { get; }
      public int MinorVersion { get; }
      #endregion


      #region Constructor
      /// <summary>
      /// After the base constructor consumes the 2-byte code, this reads the major and then the
      /// minor version as UInt16 values, so the buffer holds 6 bytes.
      /// </summary>
      public DspVersionInformationDspMessage(byte[] buffer)
         : base(buffer)
      {
         MajorVersion = BufferBinaryReader.ReadUInt16();
         MinorVersion = BufferBinaryReader.ReadUInt16();
      }
      #endregion

      #region Message Register/Creator Declarations
      /// <summary>
      /// Runs once, before the first use of any static member of this class.
      /// </summary>
      static DspVersionInformationDspMessage()
      {
         DspMessageFactory.RegisterCreator(
             DspMessageCodes.DSP_VERSION_INFORMATION,
             Create);
      }

      /// <summary>
      /// Has no body; calling it forces the static constructor to run, so the creator is registered
      /// before CreateMessage sees this code.
      /// </summary>
      public static void Initialise()
      {
         
      }

      private static DspVersionInformationDspMessage Create(byte[] buffer)
      {
         if (!MessageCode.ValidMessageSize(buffer.Length))
         {
            // Min and max are both 6 here, so the reported minimum is the exact length required.
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length of {MessageCode.MinMessageSize()} bytes but got {buffer.Length} bytes.");
            return null;
         }
         return new DspVersionInformationDspMessage(buffer);
      }
      #endregion
   }
}
