/*
 * Holds a selector, scope and element triple laid out sequentially so it can be passed to native
 * CoreAudio calls, and gives it value equality and hashing. The object Equals compares all three
 * fields. Operator == boxes its right operand and calls that Equals, and the typed Equals goes
 * through ==, so every equality path ends in the same field comparison.
 */
using System;
using System.Runtime.InteropServices;
using static PRIRORA.Utils.NativeInterop.MacOS.CoreAudio;

namespace PRIRORA.Utils.NativeInterop.MacOS
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order, so reordering them changes what native
    /// code reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AudioObjectPropertyAddress : IEquatable<AudioObjectPropertyAddress>
    {
        public AudioObjectPropertySelector m_selector;
        public AudioObjectPropertyScope m_scope;
        public AudioObjectPropertyElement m_element;

        internal AudioObjectPropertyAddress(
            AudioObjectPropertySelector selector,
            AudioObjectPropertyScope scope,
            AudioObjectPropertyElement element)
        {
            this.m_element = element;
            this.m_scope = scope;
            this.m_selector = selector;
        }

        public override bool Equals(object obj)
        {
            // A null object or a value of any other type falls through to false.
            if (obj is AudioObjectPropertyAddress other)
            {
                return this.m_selector == other.m_selector
                    && this.m_scope == other.m_scope
                    && this.m_element == other.m_element;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-add wrap on overflow instead of throwing. Field order
            // matters, so swapping the selector and scope values usually changes the hash.
            unchecked
            {
                const int kHash = -1521134295;
                int hashCode = -1074247114;
                hashCode = (hashCode * kHash) + m_selector.GetHashCode();
                hashCode = (hashCode * kHash) + m_scope.GetHashCode();
                hashCode = (hashCode * kHash) + m_element.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString() => $"AudioObjectPropertyAddress: element {m_element}, scope {m_scope}, selector {m_selector}";

        public static bool operator ==(AudioObjectPropertyAddress left, AudioObjectPropertyAddress right) => left.Equals((object)right);

        public static bool operator !=(AudioObjectPropertyAddress left, AudioObjectPropertyAddress right) => !(left == right);

        public bool Equals(AudioObjectPropertyAddress other) => this == other;
    }
}
