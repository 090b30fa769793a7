using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   /// <summary>
   /// This message asks the DSP to respond with the version of the control protocol. 
   /// </summary>
   public class RequestProtocolVersionDspMessage : DspMessage
   {

      #region Constructor
      /// <summary>
      /// Holds only the 2 byte code, which matches its table size of 2.
      /// </summary>
      public RequestProtocolVersionDspMessage() : base(DspMessageCodes.REQUEST_PROTOCOL_VERSION)
      {
      }
      #endregion
   }
}
