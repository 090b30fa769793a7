/*
 * Pairs a routing point with an I/O style as a value type whose equality, hashing and text form
 * all use only those two members, so it can serve as a dictionary key.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{

    [DataContract]
    public struct IoRoutingPoint : IEquatable<IoRoutingPoint>
    {
        /// <summary>
        /// Sentinel for no point. default(IoRoutingPoint) equals it only if the zero values of both
        /// enums are Invalid and None.
        /// </summary>
        public static readonly IoRoutingPoint Invalid = new IoRoutingPoint { RoutingPoint = RoutingPoint.Invalid, IoStyle = IoStyle.None };

        [DataMember]
        public RoutingPoint RoutingPoint { get; set; }
        [DataMember]
        public IoStyle IoStyle { get; set; }

        public bool Equals(IoRoutingPoint other)
        {
            return RoutingPoint == other.RoutingPoint && IoStyle == other.IoStyle;
        }

        public override bool Equals(object obj)
        {
            return obj is IoRoutingPoint && Equals((IoRoutingPoint)obj);
        }

        public static bool operator ==(IoRoutingPoint left, IoRoutingPoint right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(IoRoutingPoint left, IoRoutingPoint right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            // XOR of the two member hashes, so points that compare equal always hash alike.
            return RoutingPoint.GetHashCode() ^ IoStyle.GetHashCode();
        }

        public override string ToString()
        {
            return RoutingPoint + " " + IoStyle;
        }
    }
}
