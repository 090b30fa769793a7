/*
 * Pairs a layer id with a bank index as a serializable event value, with value equality so that
 * two instances built from the same pair compare and hash alike. Both constructors keep LayerId
 * non-null, and Equals and GetHashCode rely on that when they call methods on it.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class LayerBankEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public string LayerId { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public int BankIndex { get; private set; }

        /// <summary>
        /// Defaults to an empty id and bank 1, not 0.
        /// </summary>
        public LayerBankEventArgs()
        {
            LayerId = String.Empty;
            BankIndex = 1;
        }

        public LayerBankEventArgs(string layerId, int bankIndex)
        {
            // Null becomes empty so that Equals and GetHashCode can call LayerId methods without a
            // null check.
            if (String.IsNullOrEmpty(layerId))
            {
                layerId = String.Empty;
            }
            LayerId = layerId;
            BankIndex = bankIndex;
        }


        public bool Equals(LayerBankEventArgs other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Types must match exactly, so an instance of a derived type never equals a base
            // instance, even with the same layer and bank.
            if (other.GetType() != GetType())
                return false;

            return BankIndex.Equals(other.BankIndex)
                   && LayerId.Equals(other.LayerId, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            // Any argument that is not a LayerBankEventArgs becomes null here, and the typed
            // Equals turns that into false.
            var compareWith = obj as LayerBankEventArgs;
            return Equals(compareWith);
        }

        public override int GetHashCode()
        {
            // ReSharper disable once NonReadonlyFieldInGetHashCode
            return LayerId.GetHashCode() ^ System.Convert.ToInt32(BankIndex);
        }

        public override string ToString()
        {
            return string.Format("{0} Layer:{1}, Bank:{2}", base.ToString(), LayerId, BankIndex);
        }
    }
}
