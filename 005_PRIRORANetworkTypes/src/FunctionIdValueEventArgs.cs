/*
 * Value message carrying a FunctionId. A parameterless instance uses a shared not-set id with an
 * empty name, NotSet regularity, regular 0 and index 0. Display text shows the quoted name, the
 * regularity label, and the regular and index numbers.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class FunctionIdValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public FunctionId FunctionId { get; private set; }

        public override string ToString()
        {
            // The FunctionId is appended directly, with no separator after the base text.
            return base.ToString() + FunctionId;
        }


        public override string ToDisplayString()
        {
            var id = FunctionId;
            // The "000" format pads to three digits, so regular 5 and index 12 print as "005 012".
            return string.Format("'{0}' {1} {2:000} {3:000}", id.Name, AssignerRegularityHelper.Label(id.Regularity), id.Regular, id.Index);
        }

        /// <summary>
        /// One shared instance backs every parameterless construction.
        /// </summary>
        private static readonly FunctionId s_notSetFunctionId = new FunctionId(string.Empty, AssignerRegularity.NotSet, 0, 0);


        public FunctionIdValueEventArgs()
        {
            FunctionId = s_notSetFunctionId;
        }


        public FunctionIdValueEventArgs(FunctionId functionId)
        {
            FunctionId = functionId;
        }


        public FunctionIdValueEventArgs(string functionName, AssignerRegularity regularity, int regular, int index) : this(new FunctionId(functionName, regularity, regular, index))
        {
        }


        public bool Equals(FunctionIdValueEventArgs other)
        {
            if (other == null) return false;
            if (this == other) return true;
            if (other.GetType() != GetType()) return false;
            // Equality is delegated to FunctionId.Equals after the type check.
            return FunctionId.Equals(other.FunctionId);
        }


        public override bool Equals(object obj)
        {
            return Equals(obj as FunctionIdValueEventArgs);
        }


        public override int GetHashCode()
        {
            return FunctionId.GetHashCode();
        }
    }
}
