using System;
using System.Diagnostics;
using PRIRORA.Severity;
namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   /// <summary>
   /// provides the actual meter data as sent from the DSP.  Note that
   /// although this message contains meter and other data, it does little
   /// other than provide a tidy wrapper for the data.  Actually processing
   /// the meter data is handled elsewhere.
   /// </summary>
   /// <remarks>
   /// These will be coming in frequently.  This message tells the CPU about
   /// the meter values.  Version 1 meters are the simplest, they're just
   /// 16 bit numbers with the top bit indicating Overload, and the
   /// remaining 15 bits treated as an unsigned integer representing the
   /// signal level.
   /// </remarks>
   public class MeterValueTableDspMessage : DspMessage
   {
      private const DspMessageCodes MessageCode = DspMessageCodes.METER_VALUE_TABLE_15BIT;

      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(MeterValueTableDspMessage), SourceLevels.Information);


      #region Properties

      public byte[] RawMeterData { get; }
      public ushort TableNumber { get; }
      public ushort TableOffset { get; }
      public ushort TableSize { get; }

      #endregion

      #region Constructor

      private MeterValueTableDspMessage(byte[] buffer)
         : base(buffer)
      {
         TableNumber = BufferBinaryReader.ReadUInt16();
         TableOffset = BufferBinaryReader.ReadUInt16();
         // These three reads take bytes 2 to 7, so the meter words begin at byte 8.
         TableSize = BufferBinaryReader.ReadUInt16();

         // Keeps the whole buffer, header included, which matches DspMeterUtils reading meter
         // words from byte 8.
         RawMeterData = buffer;
      }

      #endregion

      #region Message Register/Creator Declarations
      static MeterValueTableDspMessage()
      {
         DspMessageFactory.RegisterCreator(
             DspMessageCodes.METER_VALUE_TABLE_15BIT,
             Create);
      }

      /// <summary>
      /// Empty body: calling it runs the static constructor, which registers the creator.
      /// </summary>
      public static void Initialise()
      {
         
      }

      /// <summary>
      /// Accepts any length from 10 to 65535 bytes, so tables of different sizes pass.
      /// </summary>
      private static MeterValueTableDspMessage Create(byte[] buffer)
      {
         if (!MessageCode.ValidMessageSize(buffer.Length))
         {
            s_trace.TraceEvent(TraceEventType.Error, 0, $"Create: Expected message length between {MessageCode.MinMessageSize()} and {MessageCode.MaxMessageSize()} bytes but got {buffer.Length} bytes.");
            return null;
         }
         return new MeterValueTableDspMessage(buffer);
      }
      #endregion
   }
}
