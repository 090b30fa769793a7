/*
 * Real-valued input message that adds a linking mode to the base double and includes it in
 * serialization, equality and hashing.
 */
using System.Runtime.Serialization;

using ProtoBuf;

using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class InputRealValueEventArgs : RealValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly RealValueLinkingMode m_linkingMode;
        public RealValueLinkingMode LinkingMode => m_linkingMode;

        public InputRealValueEventArgs(double realValue, RealValueLinkingMode linkingMode) : base(realValue)
        {
            m_linkingMode = linkingMode;
        }

        /// <summary>
        /// Leaves the linking mode at the enum's zero value until the serializer fills it.
        /// </summary>
        public InputRealValueEventArgs()
        {
            // Needed for Protobuf serialization
        }

         public override string ToString()
        {
            return base.ToString() + " (Linking: " + LinkingMode.ToDescription() + ")";
         }

        public bool Equals(InputRealValueEventArgs other)
        {
            if (other == null) return false;
            // The runtime type must match exactly, so this never equals a different subclass that
            // has the same value and mode.
            if (other.GetType() != GetType()) return false;
            // Overload resolution picks RealValueEventArgs.Equals(RealValueEventArgs), which
            // checks the type and compares RealValue.
            if (!base.Equals(other)) return false;

            return LinkingMode.Equals(other.LinkingMode);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, this)) return true;
            return Equals(obj as InputRealValueEventArgs);
        }

        public override int GetHashCode()
        {
            // XOR of the mode's integer value with the base hash of the double.
            return ((int)LinkingMode) ^ base.GetHashCode();
        }
    }
}
