/*
 * Serializable description of one console path: its name, format and bus feed point, all set once
 * through the constructor.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract, DataContract]
    public class ConsoleConfigPathInfo
    {
        public ConsoleConfigPathInfo(string name, FormatId fId, BusFeedPoint feedPoint)
        {
            Name = name;
            FormatInfo = fId;
            FeedPoint = feedPoint;
        }

        // Parameterless constructor to satisfy ProtoBuffer serialisation
        public ConsoleConfigPathInfo() {}

        [DataMember, ProtoMember(1)]
        public string Name { get; private set; }

        [DataMember, ProtoMember(2)]
        public FormatId FormatInfo { get; private set; }

        [DataMember, ProtoMember(3)]
        public BusFeedPoint FeedPoint { get; private set; }


        /// <summary>
        /// Joins the name, format and feed point with single spaces, using each value's own
        /// ToString; a null Name leaves the text starting with a space.
        /// </summary>
        public override string ToString()
        {
            return $"{Name} {FormatInfo} {FeedPoint}";
        }
    }
}
