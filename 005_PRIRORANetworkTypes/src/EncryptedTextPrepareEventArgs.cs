/*
 * Prepare message carrying a password, which starts as null and never appears in the text from
 * ToString.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class EncryptedTextPrepareEventArgs : PrepareEventArgs
    {
        [ProtoMember(1), DataMember]
        public string Password { get; set; }

        public EncryptedTextPrepareEventArgs() { Password = null; }

        public override string ToString()
        {
            return base.ToString() + $" Password=<hidden>";
        }
    }
}
