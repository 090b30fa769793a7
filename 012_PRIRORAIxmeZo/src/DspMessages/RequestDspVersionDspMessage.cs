/*
 * Outgoing request built by passing only GUI_VERSION_CHECK to the base constructor.
 */
namespace PRIRORA.IxmeZo.DspMessages
{
    public class RequestDspVersionDspMessage : DspMessage
    {
        public RequestDspVersionDspMessage() : base(DspMessageCodes.GUI_VERSION_CHECK)
        {
        }
    }
}
