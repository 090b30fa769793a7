/*
 * Outgoing request built by passing only DSP_BUILD_ID to the base constructor.
 */
namespace PRIRORA.IxmeZo.DspMessages
{
    public class RequestProtocolVersionDspMessage : DspMessage
    {
        public RequestProtocolVersionDspMessage() : base(DspMessageCodes.DSP_BUILD_ID)
        {
        }
    }
}
