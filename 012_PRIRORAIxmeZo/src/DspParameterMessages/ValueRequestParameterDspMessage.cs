/*
 * Asks the DSP for a parameter's current value; the message holds only the six-byte code, number
 * and index header.
 */
using PRIRORA.IxmeZo.DspMessages;

namespace PRIRORA.IxmeZo.DspParameterMessages
{
    public class ValueRequestParameterDspMessage : ParameterDspMessage
    {
        public ValueRequestParameterDspMessage(ushort parameterNumber, ushort parameterIndex)
            : base(DspMessageCodes.PARAM_VALUE_REQUEST, parameterNumber, parameterIndex)
        {
        }
    }
}
