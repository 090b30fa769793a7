/*
 * Key that names a DSP coefficient by its number and index. Two identities are equal when both
 * fields match and their runtime types are the same. The == and != operators use the same check,
 * so null equals only null.
 */
namespace PRIRORA.SimpleControlProtocol.DspCoefficients
{
    public class CoefficientIdentity
    {
        #region Properties

        public ushort Number { get; }
        public ushort Index { get; }

        #endregion

        #region Constructors

        public CoefficientIdentity(ushort number, ushort index)
        {
            Number = number;
            Index = index;
        }

        #endregion

        #region Equality and Comparison

        public override bool Equals(object obj)
        {
            return Equals(obj as CoefficientIdentity);
        }

        public bool Equals(CoefficientIdentity ci)
        {
            if (ReferenceEquals(ci, null))
                return false;
            if (ReferenceEquals(this, ci))
                return true;
            // A subclass instance never equals a base instance, even when number and index match.
            if (GetType() != ci.GetType())
                return false;
            return (Number == ci.Number && Index == ci.Index);
        }

        public override int GetHashCode()
        {
            // XOR of the two fields. For example, number 3 with index 5 and number 5 with index 3
            // both give 6, so such pairs collide, but equal identities always share a hash.
            return (Number ^ Index);
        }

        public static bool operator ==(CoefficientIdentity left, CoefficientIdentity right)
        {
            if (ReferenceEquals(left, null))
            {
                if (ReferenceEquals(right, null))
                    return true;
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(CoefficientIdentity left, CoefficientIdentity right)
        {
            return !(left == right);
        }

        #endregion
    }
}
