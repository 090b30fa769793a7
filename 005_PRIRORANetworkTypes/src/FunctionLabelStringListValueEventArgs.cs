/*
 * String-list event payload with an added InputValidity value, which only the constructor or
 * deserialization sets.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FunctionLabelStringListValueEventArgs : StringListValueEventArgs
    {
        /// <summary>
        /// The string list, null by default, is passed unchanged to the StringListValueEventArgs
        /// constructor.
        /// </summary>
        public FunctionLabelStringListValueEventArgs(InputValidity labelledFunctionInputValidity, List<string> stringListValue = null)
            : base(stringListValue)
        {
            LabelledFunctionInputValidity = labelledFunctionInputValidity;
        }

        public FunctionLabelStringListValueEventArgs()
        {
            
        }

        [DataMember, ProtoMember(1)]
        public InputValidity LabelledFunctionInputValidity { get; private set; }
    }
}
