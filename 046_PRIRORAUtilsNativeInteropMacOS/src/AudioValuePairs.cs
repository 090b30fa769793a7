/*
 * Defines two sequential-layout structs that mirror native audio value records: a minimum/maximum
 * pair of doubles, and a record of input and output buffer pointers with their sizes. In both,
 * operator == calls the typed Equals, which boxes its argument and defers to the object Equals
 * that compares every field. The hashes combine the fields with the same multiply-add scheme.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct AudioValueRange : IEquatable<AudioValueRange>
    {
        /// <summary>
        /// mMinimum precedes mMaximum in memory, so the struct reads as two consecutive 64-bit
        /// doubles.
        /// </summary>
        public double mMinimum;
        public double mMaximum;

        public override bool Equals(object obj)
        {
            if (obj is AudioValueRange ran)
            {
                return mMinimum == ran.mMinimum
                    && mMaximum == ran.mMaximum;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Unchecked lets hashCode * kHash wrap on overflow instead of throwing, so large
            // intermediate products are harmless.
            unchecked
            {
                const int kHash = -1521134295;
                int hashCode = 1398113146;
                hashCode = (hashCode * kHash) + mMinimum.GetHashCode();
                hashCode = (hashCode * kHash) + mMaximum.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(AudioValueRange left, AudioValueRange right) => left.Equals(right);

        public static bool operator !=(AudioValueRange left, AudioValueRange right) => !(left == right);

        public bool Equals(AudioValueRange other) => Equals((object)other);

        public override string ToString() => $"AudioValueRange: minimum {mMinimum}, maximum {mMaximum}";
    }

    /// <summary>
    /// Contains a value and its translation to be passed to or obtained from AudioObjectGetPropertyData
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AudioValueTranslation : IEquatable<AudioValueTranslation>
    {
        /// <summary>
        /// Equality and hashing use only the pointer values and sizes. Two translations pointing at
        /// different buffers with identical contents are unequal.
        /// </summary>
        public IntPtr mInputData;
        public UInt32 mInputDataSize;
        public IntPtr mOutputData;
        public UInt32 mOutputDataSize;

        /// <summary>
        /// Pointers are compared through the default IntPtr comparer and sizes through ==. A null
        /// obj or another type returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AudioValueTranslation trans)
            {
                return System.Collections.Generic.EqualityComparer<IntPtr>.Default.Equals(mInputData, trans.mInputData)
                    && mInputDataSize == trans.mInputDataSize
                    && System.Collections.Generic.EqualityComparer<IntPtr>.Default.Equals(mOutputData, trans.mOutputData)
                    && mOutputDataSize == trans.mOutputDataSize;
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                const int kHash = -1521134295;
                int hashCode = 523483866;
                hashCode = (hashCode * kHash) + mInputData.GetHashCode();
                hashCode = (hashCode * kHash) + mInputDataSize.GetHashCode();
                hashCode = (hashCode * kHash) + mOutputData.GetHashCode();
                hashCode = (hashCode * kHash) + mOutputDataSize.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(AudioValueTranslation left, AudioValueTranslation right) => left.Equals(right);

        public static bool operator !=(AudioValueTranslation left, AudioValueTranslation right) => !(left == right);

        /// <summary>
        /// Boxing here routes the typed comparison through the object override, so both paths keep
        /// the same field rules.
        /// </summary>
        public bool Equals(AudioValueTranslation other) => Equals((object)other);
    }
}
