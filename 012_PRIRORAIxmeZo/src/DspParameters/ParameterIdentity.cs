/*
 * Identifies a DSP parameter by a number and an index, with value equality over both. Equals also
 * requires the exact same runtime type, so instances of different types never compare equal. The
 * == operator handles null on either side before it defers to Equals, and GetHashCode stays
 * consistent with Equals for equal pairs.
 */
namespace PRIRORA.IxmeZo.DspParameters
{
    public class ParameterIdentity
    {
        public ParameterIdentity(ushort number, ushort index)
        {
            Number = number;
            Index = index;
        }

        public ushort Number { get; }

        public ushort Index { get; }

        public override bool Equals(object obj)
        {
            // Any object that is not a ParameterIdentity becomes null here, so the typed overload
            // returns false.
            return Equals(obj as ParameterIdentity);
        }

        public bool Equals(ParameterIdentity pi)
        {
            // If parameter is null return false.
            if(ReferenceEquals(pi, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if(ReferenceEquals(this, pi))
            {
                return true;
            }

            // If run-time types are not exactly the same then return false.
            if(GetType() != pi.GetType())
            {
                // Requiring the exact runtime type keeps equality symmetric between a base
                // instance and a derived one.
                return false;
            }

            // Return true if the fields match.
            return Number == pi.Number && Index == pi.Index;
        }

        public override int GetHashCode()
        {
            // Equal identities give equal hashes, but distinct pairs can collide. For example,
            // (1,2) and (2,1) both give 3, and (5,5) gives 0.
            return Number ^ Index;
        }

        /// <summary>
        /// Two nulls are equal, a null left side is unequal to any instance, and every other case
        /// goes through Equals.
        /// </summary>
        public static bool operator ==(ParameterIdentity left, ParameterIdentity right)
        {
            if(ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            return left.Equals(right);
        }

        public static bool operator !=(ParameterIdentity left, ParameterIdentity right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return $"[Number:{Number}, Index:{Index}]";
        }
    }
}
