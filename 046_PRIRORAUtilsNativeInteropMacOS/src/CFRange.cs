/*
 * Mirrors a native range record of a starting location and a length as two sequential 64-bit
 * signed integers. It adds value equality and a hash that combines both fields.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CFRange : IEquatable<CFRange>
    {
        public long location;
        public long length;

        public override bool Equals(object obj)
        {
            if (obj is CFRange range)
            {
                return location == range.location
                    && length == range.length;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Fields are folded as hash * kHash + field hash under unchecked, so overflow wraps
            // rather than throwing.
            unchecked
            {
                const int kHash = -1521134295;
                int hashCode = 1369079723;
                hashCode = (hashCode * kHash) + location.GetHashCode();
                hashCode = (hashCode * kHash) + length.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// The typed Equals overload is chosen here, so == compares the fields directly without
        /// boxing.
        /// </summary>
        public static bool operator ==(CFRange left, CFRange right) => left.Equals(right);

        public static bool operator !=(CFRange left, CFRange right) => !(left == right);

        public bool Equals(CFRange other) => location == other.location && length == other.length;
    }
}
