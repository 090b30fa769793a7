using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Options;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Class that makes the best law for a given travel
    /// if any specific law is available it will return that otherwise it will send back the position converter
    /// </summary>
    public static class LawBuilder
    {
        /// <summary>
        /// Pass in the returned data from PrepareTravel and this function will decide the best law for you
        /// </summary>
        /// <param name="prepareEventArgs"></param>
        /// <param name="maxControlPosition"></param>
        /// <param name="minControlPosition"></param>
        /// <param name="controlEndZonePercentage"></param>
        /// <returns></returns>
        public static ILaw MakeMeALaw(this PrepareEventArgs prepareEventArgs, double maxControlPosition = 1.0,
            double minControlPosition = 0, double controlEndZonePercentage = 0.25,
            bool usePositionConverter = false, ILaw preferredLaw = null,
            BuildLawIfCompatibleDelegate preferredLawBuilder = null)
        {
            // Only RealPrepareEventArgs carries travel data, so any other args yield null and no
            // law.
            var realPrepareEventArgs = prepareEventArgs as RealPrepareEventArgs;
            if (realPrepareEventArgs == null)
            {
                return null;
            }

            // This flag skips every table law, and any preferred law, and goes straight to the
            // generic converter.
            if (usePositionConverter)
            {
                return new PositionConverter(realPrepareEventArgs, maxControlPosition, minControlPosition,
                                             controlEndZonePercentage);
            }

            // Preferred Law from parameter
            if (preferredLaw != null && preferredLaw.UseMe(realPrepareEventArgs))
            {
                return preferredLaw;
            }

            // Preferred Law compatible check from parameter
            var possibleLaw = preferredLawBuilder?.Invoke(realPrepareEventArgs, maxControlPosition, minControlPosition);
            if (possibleLaw != null)
            {
                return possibleLaw;
            }

            // Preferred Law direct from TE
            // Mapping check
            ILaw law = null;
            // Only the mapped subtype can carry a configured table, and the builder returns null
            // when no mapping is configured.
            if (realPrepareEventArgs is MappedLawRealPrepareEventArgs mappedRealPrepareEventArgs)
            {
                law = PrepareDataConfiguredPiecewiseLaw.BuildLawIfCompatible(
                    mappedRealPrepareEventArgs,
                    maxControlPosition,
                    minControlPosition);
            }
            if (law != null)
            {
                return law;
            }

            // Recognized laws
            ILaw preferredBuiltInLaw = null;
            // Families outside these lists get no built-in law and fall back to PositionConverter.
            if (Options.Options.IsLiveFamily ||
                Options.Options.IsBroadcastFamily ||
                Options.Options.IsDanteControllerFamily)
            {
                preferredBuiltInLaw = TempestFaderGainLaw.BuildLawIfCompatible(realPrepareEventArgs, maxControlPosition, minControlPosition);
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                preferredBuiltInLaw = ControlRoomCoreFaderGainLaw.BuildLawIfCompatible(realPrepareEventArgs, maxControlPosition, minControlPosition);
            }
            if (preferredBuiltInLaw != null)
            {
                return preferredBuiltInLaw;
            }

            // Built-in fallback
            return new PositionConverter(realPrepareEventArgs, maxControlPosition, minControlPosition, controlEndZonePercentage);
        }

        public delegate ILaw BuildLawIfCompatibleDelegate(RealPrepareEventArgs realPrepareEventArgs, double maxControlPosition, double minControlPosition);
    }
}
