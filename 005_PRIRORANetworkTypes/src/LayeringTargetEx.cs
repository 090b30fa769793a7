/*
 * Converts between layering targets and the DAW regular numbers 1 to 3, and lists the DAW targets.
 * A forward table of the three DAW targets is the source. The set of DAW targets and the reverse
 * table from number to target are both derived from it when the type initializes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    public static class LayeringTargetEx
    {
        private static readonly Dictionary<LayeringTarget, int> s_dawTargetsToRegulars =
            new Dictionary<LayeringTarget, int>()
            {
                {LayeringTarget.Daw1, 1}
                , {LayeringTarget.Daw2, 2}
                , {LayeringTarget.Daw3, 3}
            };

        private static readonly HashSet<LayeringTarget> s_dawTargets = s_dawTargetsToRegulars.Keys.ToHashSet();

        private static readonly Dictionary<int, LayeringTarget> s_dawRegularsToDawTargets;

        /// <summary>
        /// Runs after the field initializers, so s_dawTargetsToRegulars is already filled when the
        /// reverse table is built from it.
        /// </summary>
        static LayeringTargetEx()
        {
            s_dawRegularsToDawTargets = new Dictionary<int, LayeringTarget>();
            s_dawRegularsToDawTargets = s_dawTargetsToRegulars.MakeReverseLookup();
        }


        public static bool IsDawTarget( this LayeringTarget target )
        {
            return s_dawTargets.Contains( target );
        }

        public static int ToDawRegular( this LayeringTarget target )
        {
            // Non-DAW targets throw InvalidOperationException rather than returning a number.
            if ( s_dawTargetsToRegulars.TryGetValue( target, out int regular ) )
            {
                return regular;
            }

            throw new InvalidOperationException( "Bad DAW target " + target );
        }

        public static LayeringTarget? DawTargetFromRegular( this int regular )
        {
            // Returns null for numbers outside 1 to 3, such as 0 or 4, instead of throwing.
            if ( s_dawRegularsToDawTargets.TryGetValue( regular, out LayeringTarget dawTarget ) )
            {
                return dawTarget;
            }

            return null;
        }

        /// <summary>
        /// A new list is built on every read, and its order follows the hash set.
        /// </summary>
        public static IReadOnlyCollection<LayeringTarget> AllDawTargets => s_dawTargets.ToList();

        /// <summary>
        /// Covers every enum value once, including ones that are not DAW targets.
        /// </summary>
        public static IReadOnlyList<LayeringTarget> AllTargets
            => Enum.GetValues( typeof(LayeringTarget) ).OfType<LayeringTarget>().Distinct().ToArray();
    }
}
