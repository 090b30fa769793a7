/*
 * Immutable column-by-row span value with value equality and a text form. Default is 1 x 1, but
 * default(SpanDisplayItem) and new SpanDisplayItem() with no arguments give 0 x 0, because a
 * struct's implicit zeroing constructor is chosen over the one with optional parameters.
 */
using System;
using System.Text;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    public struct SpanDisplayItem : IEquatable<SpanDisplayItem>
    {
        public const int DefaultColumnSpan = 1;
        public const int DefaultRowSpan = 1;

        public static SpanDisplayItem Default { get; } = new SpanDisplayItem(DefaultColumnSpan, DefaultRowSpan);

        public int ColumnSpan { get; }
        public int RowSpan { get; }

        public SpanDisplayItem(int columnSpan = DefaultColumnSpan, int rowSpan = DefaultRowSpan)
        {
            ColumnSpan = columnSpan;
            RowSpan = rowSpan;
        }

        /// <summary>
        /// Prints the column span first, so 2 columns by 1 row reads 2 x 1.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            return sb.Append(ColumnSpan).Append(" x ").Append(RowSpan).ToString();
        }

        public static bool operator ==(SpanDisplayItem left, SpanDisplayItem right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SpanDisplayItem left, SpanDisplayItem right)
        {
            return !(left == right);
        }

        public bool Equals(SpanDisplayItem other)
        {
            return other.ColumnSpan == ColumnSpan && other.RowSpan == RowSpan;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is SpanDisplayItem)
            {
                var item = (SpanDisplayItem)obj;
                return Equals(item);
            }

            return false;
        }

        /// <summary>
        /// Seeds with a fixed constant and folds in each span by multiply-and-add under unchecked,
        /// so overflow wraps; swapping the two spans generally changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = -1321314166;
                hashCode = (hashCode * -1521134295) + ColumnSpan.GetHashCode();
                hashCode = (hashCode * -1521134295) + RowSpan.GetHashCode();
                return hashCode;
            }
        }
    }
}
