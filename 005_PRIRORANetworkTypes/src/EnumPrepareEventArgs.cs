/*
 * Abstract base for prepare messages that offer enum choices. Subclasses supply the enum type, the
 * value message type to build for a chosen entry, and the names of the valid entries. ToString
 * lists those names.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    public abstract class EnumPrepareEventArgs : PrepareEventArgs
    {
        public abstract Type EnumType { get; }

        public abstract Type EnumValueEventArgsType { get; }

        public abstract string[] ValidEnumEntryNames { get; }


        // Parameterless constructor for serialization.
        protected EnumPrepareEventArgs()
        {
        }


        public override string ToString() => base.ToString() + " Valid entries: " + ValidEnumEntryNames.AsString(false, true);
    }
}
