/*
 * Maps decibel levels to meter positions and scales ballistics steps for each meter display type.
 * Every type with a table gets an ascending array of dB marks placed at equal spacing on screen.
 * GetMeterFill turns a level into a 0..1 fill by binary search plus linear interpolation inside
 * the matching segment, and GetDb runs that mapping backwards. Some signal types also have change
 * points paired with scale factors; GetScaledDeltaDb multiplies the attack or release delta, taken
 * from the arguments or from MeterSettings, by the factor for the segment holding the current
 * level. The string methods write the tables out as text.
 */
using System;

namespace PRIRORA.MeterSlotsLib
{
    public static class MeterTableScale
    {
        /// <summary>
        /// Chooses the delta, then the change-point table for the type, then the factor of the last
        /// change point at or below curDb. Example for SignalSmall with an attack delta of 2000:
        /// curDb -10 lies between -24 and -6, so BinarySearch returns ~3, which becomes index 2 and
        /// factor 0.5, giving 1000. A curDb of -3 lies past -6 and gets 0.25, giving 500.
        /// </summary>
        public static double GetScaledDeltaDb(bool inAttackPhase, double curDb, MeterDisplayType meterType,
            double? attackDeltaDb = null, double? releaseDeltaDb = null)
        {
            double[] changePoints;
            double[] scales;
            double deltaDbInDefScale;

            if (inAttackPhase)
            {
                deltaDbInDefScale = attackDeltaDb ?? MeterSettings.Instance.AttackDelta;
            }
            else
            {
                deltaDbInDefScale = releaseDeltaDb ?? MeterSettings.Instance.ReleaseDelta;
            }
            switch (meterType)
            {
                case MeterDisplayType.SignalSmall:
                    changePoints = signalSmallScaleChangePoints;
                    scales = signalSmallDeltaScales;
                    break;
                case MeterDisplayType.SignalLarge:
                    changePoints = signalLargeScaleChangePoints;
                    scales = signalLargeDeltaScales;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    changePoints = signalOverloadableScaleChangePoints;
                    scales = signalOverloadableDeltaScales;
                    break;
                case MeterDisplayType.SignalOverview:
                    changePoints = signalSmallScaleChangePoints;
                    scales = signalSmallDeltaScales;
                    // Overview meters ignore both the optional arguments and the global settings.
                    // They take fixed constants for the delta, then apply the SignalSmall scaling.
                    deltaDbInDefScale = inAttackPhase ? TempestMeterConstants.OverviewAttackDelta : TempestMeterConstants.OverviewReleaseDelta;
                    break;
                case MeterDisplayType.PhaseScopeSignal:
                    changePoints = phaseScopeSignalScaleChangePoints;
                    scales = phaseScopeSignalDeltaScales;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    changePoints = broadcastSignalChangePoints;
                    scales = broadcastSignalDeltaScales;
                    break;
                case MeterDisplayType.TruePeak:
                    changePoints = s_truePeakChangePoints;
                    scales = s_truePeakDeltaScales;
                    break;
                default:
                    // Types without change points get the delta unscaled.
                    return deltaDbInDefScale;
            }
            // Stays 1.0 when curDb is below the first change point. A NaN curDb also ends up here,
            // because double comparison orders NaN below every number.
            double scaleFactor = 1.0;

            // Requires changePoints in ascending order and a scales array of the same length;
            // every table pair in this class meets both.
            int insertionIndex = Array.BinarySearch(changePoints, curDb);

            if (insertionIndex >= 0)
            {
                // An exact hit uses that point's own factor; for SignalSmall, -24 gives 0.5.
                scaleFactor = scales[insertionIndex];
            }
            else
            {
                // A result of -1 means curDb lies below every change point. Otherwise
                // ~insertionIndex is the first point above curDb, and stepping back one gives the
                // point whose factor applies; past the last point this lands on the last index.
                if (insertionIndex != -1)
                {
                    insertionIndex = ~insertionIndex;
                    insertionIndex--;
                    scaleFactor = scales[insertionIndex];
                }
            }
            var scaledDeltaDb = deltaDbInDefScale * scaleFactor;

            return scaledDeltaDb;
        }

        /// <summary>
        /// Each gap between neighbouring marks gets an equal share, 1/maxIndex, of the fill, and
        /// the level is placed linearly within its gap. For SignalSmall (8 marks, maxIndex 7), -30
        /// dB falls between -36 (index 1) and -24, so fill = (1 + 6/12) / 7 ≈ 0.214; -42 gives 0
        /// and 0 dB gives 1. The type must have a label table, since Labels returns null otherwise.
        /// </summary>
        public static double GetMeterFill(double dbLevel, MeterDisplayType meterType)
        {
            double fillPercent;

            // Get the relevant list of dB marks
            double[] dbMarks = Labels(meterType);

            // Get the index of the greatest dB mark less than dbLevel
            if (meterType == MeterDisplayType.BiDirectional)
            {
                // BiDirectional meters show magnitude only, so -6 and 6 give the same fill.
                if (dbLevel < 0)
                {
                    dbLevel = -1 * dbLevel;
                }
            }
            // Number of equal gaps between the marks.
            int maxIndex = dbMarks.Length - 1;
            int insertionIndex = Array.BinarySearch(dbMarks, dbLevel);
            if (insertionIndex < 0)
            {
                // Element not found in the dbMarks list
                if (insertionIndex == -1)
                {
                    // Below the lowest mark, and also for NaN, the fill clamps to empty.
                    fillPercent = 0;
                }
                else
                {
                    insertionIndex = ~insertionIndex; // Bitwise complement of the next larger element
                    insertionIndex--; // Go to the lower element
                    if (insertionIndex == maxIndex)
                    {
                        // Above the highest mark the lower neighbour is the last mark, so the fill
                        // clamps to full.
                        fillPercent = 1;
                    }
                    else
                    {
                        var changeFromInsertItem = dbMarks[insertionIndex];
                        var changeToInsertItem = dbMarks[insertionIndex + 1];

                        fillPercent = (insertionIndex + (dbLevel - changeFromInsertItem) / (changeToInsertItem - changeFromInsertItem)) / maxIndex;
                    }
                }
            }
            else
            {
                // An exact hit on a mark gives its index fraction with no interpolation; for
                // SignalSmall, -6 (index 5) gives 5/7.
                fillPercent = (double)insertionIndex / maxIndex;
            }

            if (IsInverted(meterType))
            {
                // Inverted types fill from the other end: for CompressorSmall, 0 dB gives 0 and
                // -24 dB gives 1.
                fillPercent = 1 - fillPercent;
            }

            return fillPercent;
        }

        /// <summary>
        /// Extension method, so it can be called as meterType.IsInverted(). It names the six types
        /// whose fill GetMeterFill reverses.
        /// </summary>
        public static bool IsInverted(this MeterDisplayType meterType)
        {
            return meterType == MeterDisplayType.CompressorLarge || meterType == MeterDisplayType.CompressorSmall || meterType == MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution ||
            meterType == MeterDisplayType.BusComp || meterType == MeterDisplayType.GenericGainReductionNeedle || meterType == MeterDisplayType.PrimarySourceExpanderGainReduction;
        }

        /// <summary>
        /// Inverse of GetMeterFill's interpolation: the proportion times the gap count gives a
        /// segment index and a fraction within that segment. Here maxIndex is the mark count, not
        /// the last index. For SignalSmall, 1.5/7 becomes 1.5, so segment 1 gives -36 + 12 * 0.5 =
        /// -30. No inversion or BiDirectional mirroring is applied. Expects 0..1; values outside
        /// that range index past the array.
        /// </summary>
        public static double GetDb(double signalLevelProp, MeterDisplayType meterType)
        {
            double[] dbMarks = Labels(meterType);

            int maxIndex = dbMarks.Length;
            int upperIndex = (int)Math.Floor(signalLevelProp * (maxIndex - 1));

            // Only a proportion of exactly 1 reaches the last index, where there is no next mark
            // to interpolate toward.
            if (upperIndex == maxIndex - 1)
            {
                return dbMarks[upperIndex];
            }
            else
            {
                var changeFromInsertItem = dbMarks[upperIndex];
                var changeToInsertItem = dbMarks[upperIndex + 1];
                return changeFromInsertItem + (changeToInsertItem - changeFromInsertItem) * (signalLevelProp * (maxIndex - 1) - upperIndex);
            }
        }

        /// <summary>
        /// Returns the shared static array itself, so callers must not change it. Unlisted types
        /// get null, so GetMeterFill, GetDb, MinScaleVal, MaxScaleVal and
        /// ScaleValuesAndLevelsAsString each need a listed type.
        /// </summary>
        public static double[] Labels(MeterDisplayType meterDisplayType)
        {
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    return signalSmallLabels;
                case MeterDisplayType.SignalLarge:
                    return signalLargeLabels;
                // SignalOverview shares the SignalSmall marks, matching its use of the SignalSmall
                // change points in GetScaledDeltaDb.
                case MeterDisplayType.SignalOverview:
                    return signalSmallLabels;
                case MeterDisplayType.CompressorLarge:
                    return compressorLargeLabels;
                case MeterDisplayType.CompressorSmall:
                    return compressorSmallLabels;
                case MeterDisplayType.SignalOverloadable:
                    return signalOverloadableLabels;
                case MeterDisplayType.BiDirectional:
                    return biDirectionalLabels;
                case MeterDisplayType.Spl:
                    return splLabels;
                case MeterDisplayType.SplFs:
                    return splFsLabels;
                case MeterDisplayType.AutoGain:
                    return autoGainLabels;
                case MeterDisplayType.PhaseScopeSignal:
                    return phaseScopeSignalLabels;
                case MeterDisplayType.BroadcastSignal:
                    return broadcastSignalLabels;
                case MeterDisplayType.BlitsProgressBar:
                    return blitsProgressBarSignalLabels;
                case MeterDisplayType.PathAutoMix:
                    return s_pathAutoMixLabels;
                case MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution:
                    return s_compSmallRngBcSignalResLabels;
                case MeterDisplayType.LoudnessPlus9:
                    return s_loudnessPlus9Labels;
                case MeterDisplayType.LoudnessPlus18:
                    return s_loudnessPlus18Labels;
                case MeterDisplayType.TruePeak:
                    return s_truePeakLabels;
                case MeterDisplayType.BbcPpm:
                    return s_bbcPpmLabels;
                case MeterDisplayType.BusComp:
                    return s_busCompLabels;
                case MeterDisplayType.GenericGainReductionNeedle:
                    return s_genericGainReductionNeedleLabels;
                case MeterDisplayType.PrimarySourceExpanderLevel:
                    return s_primarySourceExpanderLevelLabels;
                case MeterDisplayType.PrimarySourceExpanderDuckLevel:
                    return s_primarySourceExpanderDuckLevelLabels;
                case MeterDisplayType.PrimarySourceExpanderGainReduction:
                    return s_primarySourceExpanderGainReductionLabels;
            }
            return null;
        }

        public static double MinScaleVal(MeterDisplayType meterDisplayType)
        {
            // Relies on each table being ascending, so the first entry is the bottom of the scale
            // and the last entry the top.
            return Labels(meterDisplayType)[0];
        }

        public static double MaxScaleVal(MeterDisplayType meterDisplayType)
        {
            double[] dbMarks = Labels(meterDisplayType);
            return dbMarks[dbMarks.Length - 1];
        }

        /// <summary>
        /// Produces "mark:fill" pairs joined by "|", for SignalSmall starting -42:0|-36:0.142857…
        /// and ending 0:1. The number text follows the current culture, since the doubles are
        /// concatenated into the string.
        /// </summary>
        public static string ScaleValuesAndLevelsAsString(MeterDisplayType meterDisplayType)
        {
            string res = "";

            double[] labels = Labels(meterDisplayType);

            for (int i = 0; i < labels.Length; i++)
            {
                res = res + (labels[i] + ":" + GetMeterFill(labels[i], meterDisplayType));
                if (i < labels.Length - 1)
                {
                    res += "|";
                }
            }
            return res;
        }

        /// <summary>
        /// Picks the same table as GetScaledDeltaDb for listed types. Unlisted types fall back to
        /// the SignalSmall points, whereas GetScaledDeltaDb leaves them unscaled.
        /// </summary>
        public static string ChangePointsAsString(MeterDisplayType meterDisplayType)
        {
            string res = "";
            double[] points;

            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    points = signalSmallScaleChangePoints;
                    break;
                case MeterDisplayType.SignalLarge:
                    points = signalLargeScaleChangePoints;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    points = signalOverloadableScaleChangePoints;
                    break;
                case MeterDisplayType.SignalOverview:
                    points = signalSmallScaleChangePoints;
                    break;
                case MeterDisplayType.PhaseScopeSignal:
                    points = phaseScopeSignalScaleChangePoints;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    points = broadcastSignalChangePoints;
                    break;
                case MeterDisplayType.TruePeak:
                    points = s_truePeakChangePoints;
                    break;
                default:
                    points = signalSmallScaleChangePoints;
                    break;
            }

            for (int i = 0; i < points.Length; i++)
            {
                res += points[i];
                if (i < points.Length - 1)
                {
                    res += "|";
                }
            }
            return res;
        }


        /// <summary>
        /// Same table choice and fallback as ChangePointsAsString, but for the scale factors, so
        /// both outputs line up entry by entry.
        /// </summary>
        public static string DeltaScalesAsString(MeterDisplayType meterDisplayType)
        {
            string res = "";
            double[] scales;

            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    scales = signalSmallDeltaScales;
                    break;
                case MeterDisplayType.SignalLarge:
                    scales = signalLargeDeltaScales;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    scales = signalOverloadableDeltaScales;
                    break;
                case MeterDisplayType.SignalOverview:
                    scales = signalSmallDeltaScales;
                    break;
                case MeterDisplayType.PhaseScopeSignal:
                    scales = phaseScopeSignalDeltaScales;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    scales = broadcastSignalDeltaScales;
                    break;
                case MeterDisplayType.TruePeak:
                    scales = s_truePeakDeltaScales;
                    break;
                default:
                    scales = signalSmallDeltaScales;
                    break;
            }

            for (int i = 0; i < scales.Length; i++)
            {
                res += scales[i];
                if (i < scales.Length - 1)
                {
                    res += "|";
                }
            }
            return res;
        }

        /// <summary>
        /// Label tables must be ascending without repeats: GetMeterFill relies on BinarySearch and
        /// divides by the gap between neighbours.
        /// </summary>
        private static readonly double[] signalSmallLabels = new double[] { -42.0, -36.0, -24.0, -18.0, -12.0, -6.0, -3.0, 0.0 };
        /// <summary>
        /// Pairs by index with the scales on the next line; a level from -24 up to just below -6
        /// uses 0.5.
        /// </summary>
        private static readonly double[] signalSmallScaleChangePoints = new double[] { -42.0, -36.0, -24.0, -6.0 };
        private static readonly double[] signalSmallDeltaScales = new double[] { 0.5, 1.0, 0.5, 0.25 };

        private static readonly double[] signalLargeLabels = new double[] { -42.0, -36.0, -30.0, -24.0, -20.0, -18.0, -15.0, -12.0, -9.0, -6.0, -3.0, -2.0, -1.0, 0.0 };
        private static readonly double[] signalLargeScaleChangePoints = new double[] { -42.0, -24.0, -20.0, -18.0, -3.0 };
        /// <summary>
        /// The last factor, 1.0 / 6.0, applies from -3 dB upward.
        /// </summary>
        private static readonly double[] signalLargeDeltaScales = new double[] { 1.0, 0.6666666666666666, 0.3333333333333333, 0.5, 1.0 / 6.0 };

        private static readonly double[] signalOverloadableLabels = new double[] { -42.0, -36.0, -24.0, -18.0, -12.0, -6.0, -3.0, 0.0, 3.0, 6.0 };
        private static readonly double[] signalOverloadableScaleChangePoints = new double[] { -42.0, -36.0, -24.0, -6.0 };
        private static readonly double[] signalOverloadableDeltaScales = new double[] { 0.5, 1.0, 0.5, 0.25 };

        private static readonly double[] compressorSmallLabels = new double[] { -24.0, -18.0, -12.0, -6.0, -3.0, 0.0 };

        private static readonly double[] compressorLargeLabels = new double[] { -24.0, -20.0, -18.0, -15.0, -12.0, -9.0, -6.0, -3.0, -2.0, -1.0, 0.0 };

        private static readonly double[] biDirectionalLabels = new double[] { 0.0, 3.0, 6.0, 12.0, 18.0, 24.0 };

        private static readonly double[] splLabels = new double[] { 20.0, 40.0, 60.0, 80.0, 100.0, 120.0, 140.0 };

        private static readonly double[] splFsLabels = new double[] { -120.0, -100.0, -80.0, -60.0, -40.0, -20.0, 0.0 };

        private static readonly double[] autoGainLabels = new double[] { -42.0, -36.0, -24.0, -18.0, -12.0, -6.0, -3.0, 0.0 };

        /// <summary>
        /// Same marks as SignalLarge with -60 added at the bottom, so its fill spreads over one
        /// more gap.
        /// </summary>
        private static readonly double[] phaseScopeSignalLabels = new double[] { -60, -42.0, -36.0, -30.0, -24.0, -20.0, -18.0, -15.0, -12.0, -9.0, -6.0, -3.0, -2.0, -1.0, 0.0 };
        private static readonly double[] phaseScopeSignalScaleChangePoints = new double[] { -60, -42.0, -24.0, -20.0, -18.0, -3.0 };
        private static readonly double[] phaseScopeSignalDeltaScales = new double[] { 1.0, 1.0 / 3.0, 2.0 / 9.0, 1.0 / 9.0, 1.0 / 6.0, 1.0 / 18.0 };

        private static readonly double[] broadcastSignalLabels = new double[] { -60, -50, -40, -30.0, -18.0, -12.0, -6.0, -3.0, 0.0 };
        private static readonly double[] broadcastSignalChangePoints = new double[] { -60, -30.0, -18.0, -6.0 };
        private static readonly double[] broadcastSignalDeltaScales = new double[] { 5.0 / 6.0, 1, 0.5, 0.25 };

        private static readonly double[] blitsProgressBarSignalLabels = new double[] { -60, -50, -40, -30.0, -18.0, -12.0, -6.0, -3.0, 0.0 };

        private static readonly double[] s_pathAutoMixLabels = new double[] { -18.0, -12.0, -6.0, -3.0, 0.0 };

        private static readonly double[] s_compSmallRngBcSignalResLabels = new double[] { -24.0, -18.0, -15.0, -12.0, -9.0, -6.0, -4.5, -3.0, -1.5, 0.0 };

        private static readonly double[] s_loudnessPlus9Labels = new double[] { -45.0, -42.0, -39.0, -36.0, -32.0, -28.0, -23.0, -18.0, -15.0, -12.0, -9.0, -6.0, -3.0, 0.0, 3.0, 6.0, 9.0 };
        private static readonly double[] s_loudnessPlus18Labels = new double[] { -38.0, -36.0, -34.0, -32, -30.0, -28.0, -25.5, -23.0, -20.5, -18.0, -16.5, -15.0, -13.5, -12.0, -10.5, -9.0, -7.5, -6.0, -4.5, -3.0, -1.5, 0.0, 1.5, 3.0, 4.5, 6.0, 7.5, 9.0, 10.5, 12.0, 13.5, 15.0, 16.5, 18.0 };

        private static readonly double[] s_bbcPpmLabels = new double[] { -44.702701, -30.0, -26.0, -22.0, -18.0, -14.0, -10.0, -6, 5.027026 };
        private static readonly double[] s_busCompLabels = new double[] { -24.0, -20.0, -16.0, -12.0, -8.0, -4.0, 0.0 };

        private static readonly double[] s_truePeakLabels = new double[] { -60.0, -50.0, -40.0, -38, -36.0, -32.0, -28.0, -24.5, -21.0, -18, -15.0, -12.0, -9.0, -6, -3.0, 0.0, 3.0 };
        /// <summary>
        /// Paired with the scales on the next line: -60 up to just below -40 uses 1.0, then 0.2
        /// from -40, and 0.3 from -21 upward.
        /// </summary>
        private static readonly double[] s_truePeakChangePoints = new double[] { -60.0, -40.0, -36.0, -28.0, -21.0 };
        private static readonly double[] s_truePeakDeltaScales = new double[] { 1.0, 0.2, 0.4, 0.35, 0.3 };
        private static readonly double[] s_genericGainReductionNeedleLabels = new double[] { -32, -18.0, -12.0, -8.0, -4.0, -2,  0.0 };

        private static readonly double[] s_primarySourceExpanderLevelLabels = new double[] { -42.0, -36.0, -30.0, -24.0, -18.0, -12.0, -6.0, 0.0 };
        private static readonly double[] s_primarySourceExpanderDuckLevelLabels = new double[] { -42.0, -36.0, -30.0, -24.0, -18.0, -12.0, -6.0, 0.0, 6.0, 12.0 };
        private static readonly double[] s_primarySourceExpanderGainReductionLabels = new double[] { -42.0, -36.0, -30.0, -24.0, -18.0, -12.0, -6.0, 0.0 };
    }
}
