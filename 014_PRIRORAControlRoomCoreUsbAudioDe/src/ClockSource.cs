/*
 * Holds one clock source's name, numeric identifier and validity, where a null validity means
 * unknown, and renders them as a log string.
 */
using System;

namespace PRIRORA.ControlRoomCore.UsbAudioDevices
{
    public class ClockSource : IEquatable<ClockSource>
    {
        public uint Identifier { get; }
        public string Name { get; }
        public bool? IsValid { get; }

        public ClockSource(string name, uint identifier, bool? isValid)
        {
            Name = name;
            Identifier = identifier;
            IsValid = isValid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ClockSource);
        }

        public bool Equals(ClockSource other)
        {
            // Only the identifier is compared, so a null other gives false, and sources with equal
            // ids but different names or validity count as equal.
            return other != null &&
                Identifier == other.Identifier;
        }

        public override int GetHashCode()
        {
            // Hashes only the identifier, matching Equals.
            var hashCode = -1242533195;
            hashCode = unchecked(hashCode * -1521134295 + Identifier.GetHashCode());
            return hashCode;
        }

        public override string ToString()
        {
            var validStr = IsValid.HasValue ? (IsValid.Value ? "Valid" : "Invalid") : "Unknown";
            return $"Clock Source Id: {Identifier}, Name '{Name}' Validity: {validStr}";
        }
    }
}
