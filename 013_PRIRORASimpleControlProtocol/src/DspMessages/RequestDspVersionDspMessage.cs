using PRIRORA.Severity;

namespace PRIRORA.SimpleControlProtocol.DspMessages
{
   /// <summary>
   /// Ask the DSP to respond with its software version.
   /// </summary>
   public class RequestDspVersionDspMessage : DspMessage
   {

      #region Constructor
      /// <summary>
      /// Holds only the 2 byte code, which matches its table size of 2.
      /// </summary>
      public RequestDspVersionDspMessage() : base(DspMessageCodes.REQUEST_DSP_VERSION)
      {
      }
      #endregion
   }
}
