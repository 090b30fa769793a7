/*
 * Models an LED state (a status plus a main and an alternate colour) as immutable, interned
 * messages. Create packs the three enum values into one int key and returns the single cached
 * instance for that key, adding it under a lock on the first request. The static presets such as
 * Off and On are built through the same path, and the LedStatus extension maps statuses to those
 * presets. Because equal states share one instance, Clone can return this. The parameterless
 * constructor serves the serializer, and the instances it makes are not in the cache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    public static class LedStatusExtensions
    {
        /// <summary>
        /// NotSet and any value outside the listed cases throw ArgumentException. Every other
        /// status returns a preset with both colours NotSet.
        /// </summary>
        public static LedValueEventArgs ToLedValueEventArgs(this LedStatus ledStatus) {
        switch (ledStatus)
        {
            case LedStatus.NotSet:
                throw new ArgumentException($"Can not construct {typeof(LedValueEventArgs)} from {ledStatus}", nameof(ledStatus));
            case LedStatus.Off:
                return LedValueEventArgs.Off;
            case LedStatus.On:
                return LedValueEventArgs.On;
            case LedStatus.Flash:
                return LedValueEventArgs.Flash;
            case LedStatus.FastFlash:
                return LedValueEventArgs.FastFlash;
            case LedStatus.Dim:
                return LedValueEventArgs.Dim;
            case LedStatus.Pulse:
                return LedValueEventArgs.Pulse;
            case LedStatus.FastPulse:
                return LedValueEventArgs.FastPulse;
            default:
                throw new ArgumentException("Undefined " + typeof(LedStatus), nameof(ledStatus));
        }
    }

    }

    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(CustomStringLedValueEventArgs))]
    public class LedValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private readonly LedStatus m_ledStatus;
        [DataMember]
        [ProtoMember(2)]
        private readonly LedColourType m_mainColour;
        [DataMember]
        [ProtoMember(3)]
        private readonly LedColourType m_altColour;

        /// <summary>
        /// Keyed by the packed hash. It must stay declared above the static presets: static fields
        /// initialise in textual order, and the presets call Create, which would otherwise find
        /// this field still null.
        /// </summary>
        private static readonly Dictionary<int, LedValueEventArgs> s_internCache = new Dictionary<int, LedValueEventArgs>();

        public LedStatus LedStatus {
            get { return m_ledStatus; }
        }
        public LedColourType MainColour {
            get { return m_mainColour; }
        }
        public LedColourType AltColour {
            get { return m_altColour; }
        }

        public static LedValueEventArgs Create(LedStatus ledStatus, LedColourType mainColour = LedColourType.NotSet, LedColourType altColour = LedColourType.NotSet) {
            // The key packs the status into bits 0-7, the main colour into bits 8-15 and the
            // alternate colour into bits 16-23. For enum values 2, 1 and 0 the key is 2 | 256 | 0
            // = 258. Distinct states get distinct keys only while each value fits in a byte.
            int hash = GetHashCode(ledStatus, mainColour, altColour);
            // The lock makes lookup and insert one step, so concurrent callers asking for the same
            // state receive the same instance.
            lock (s_internCache) {
                if (s_internCache.TryGetValue(hash, out LedValueEventArgs led)) {
                    return led;
                }
                var newLedValueEventArgs = new LedValueEventArgs(ledStatus, mainColour, altColour);
                s_internCache.Add(hash,newLedValueEventArgs);
                return newLedValueEventArgs;
            }
        }

        /// <summary>
        /// Protected, so outside code has to go through Create and the cache; subclasses can still
        /// construct directly.
        /// </summary>
        protected LedValueEventArgs(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour) {
            m_ledStatus = ledStatus;
            m_mainColour = mainColour;
            m_altColour = altColour;
        }

        public static readonly LedValueEventArgs Off = Create(NetworkTypes.LedStatus.Off);
        public static readonly LedValueEventArgs On = Create(NetworkTypes.LedStatus.On);
        public static readonly LedValueEventArgs Flash = Create(NetworkTypes.LedStatus.Flash);
        public static readonly LedValueEventArgs FastFlash = Create(NetworkTypes.LedStatus.FastFlash);
        public static readonly LedValueEventArgs Dim = Create(NetworkTypes.LedStatus.Dim);
        public static readonly LedValueEventArgs Pulse = Create(NetworkTypes.LedStatus.Pulse);
        public static readonly LedValueEventArgs FastPulse = Create(NetworkTypes.LedStatus.FastPulse);

        public LedValueEventArgs() {
            // needed for protobuff serialization
        }

        /// <summary>
        /// All fields are readonly, so sharing the instance has the same effect as copying it.
        /// </summary>
        public override object Clone() {
            return this; // this is immutable
        }

        public override string ToString()
        {
            return base.ToString() + " " + LedStatus + " " + MainColour + " " + AltColour;
        }

        public override string ToDisplayString() {
            // Every status except Off and NotSet, including Flash and Dim, displays as "On".
            if(LedStatus != LedStatus.Off && LedStatus != LedStatus.NotSet) {
                return "On";
            } else {
                return "Off";
            }
        }

        public bool Equals(LedValueEventArgs other)
        {
            if (other == null) return false;
            // An instance of a subclass such as CustomStringLedValueEventArgs never equals a plain
            // LED value.
            if (other.GetType() != GetType()) return false;

            return LedStatus.Equals(other.LedStatus)
                && MainColour.Equals(other.MainColour)
                && AltColour.Equals(other.AltColour);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(obj, this)) return true;
            return Equals(obj as LedValueEventArgs);
        }

        public override int GetHashCode() {
            // Uses the same packing as the cache key, so equal instances hash equally.
            return GetHashCode(LedStatus, MainColour, AltColour);
        }

        private static int GetHashCode(LedStatus ledStatus, LedColourType mainColour, LedColourType altColour) {
            return (byte)ledStatus | ((byte)mainColour << 8) | ((byte)altColour << 16);
        }
    }
}
