/*
 * Two small event payloads marked for both DataContract and protobuf serialisation: one carries a
 * DateTime, the other a bool passed to BoolValueEventArgs.
 */
using System;
using ProtoBuf;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class DateTimeEventArgs : ValueEventArgs
    {
        private DateTime m_currentTime;
        [DataMember, ProtoMember(1)]
        public DateTime CurrentTime { get { return m_currentTime; } set { m_currentTime = value; } }

        public DateTimeEventArgs(DateTime dateTime)
        {
            CurrentTime = dateTime;
        }

        /// <summary>
        /// Parameterless constructor so serializers can create instances before filling members.
        /// </summary>
        public DateTimeEventArgs()
        { }
    }

    [DataContract]
    [ProtoContract]
    public class InverseTileBitmapDisplayValueEventArgs: BoolValueEventArgs
    {
        public InverseTileBitmapDisplayValueEventArgs(bool boolValue)
            : base(boolValue)
        {}

        public InverseTileBitmapDisplayValueEventArgs()
            : base()
        { }
    }
}
