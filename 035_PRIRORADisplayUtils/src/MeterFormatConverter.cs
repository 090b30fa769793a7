/*
 * Maps a meter prepare event's sources onto a limited number of display bars, each with a label
 * and the meter entries it shows. ProcessPrepareData checks the event type. It then either gives
 * every source its own bar, or splits the sources by height into a lower and an upper set and
 * hands each set to ProcessMeterDisplay. That method picks one layout by bar count: 5.1, four-bar,
 * stereo or a single bar, grouping sources by X, Y and component type. Both result lists always
 * come back non-null.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using MeterPrepareEventArgs = PRIRORA.NetworkTypes.MeterPrepareEventArgs;

namespace PRIRORA.DisplayUtils
{
    public static class MeterFormatConverter
    {
        /// <summary>
        /// One output bar: a label plus the meter entries whose levels it shows. A downmix bar may
        /// hold several entries, or none when no source maps to it. The entry list is created with
        /// the object, and only its contents change.
        /// </summary>
        public class SingleMeterBarInfo
        {
            public string Label
            {
                get { return m_label; }
                set { m_label = value; }
            }

            public List<MeterEntry> MeterEntries
            {
                get { return m_meterEntries; }
            }

            private string m_label;
            private readonly List<MeterEntry> m_meterEntries = new List<MeterEntry>();
        }

        /// <summary>
        /// Fills displayBars with the lower (or only) sources and secondaryDisplayBars with sources
        /// whose ZPos is above zero. Example: limits 6 and 4, with eight sources of which two are
        /// upper. Eight exceeds six, so the sources are split. The six lower sources get one bar
        /// each because the count equals the limit. The two upper sources also get one bar each,
        /// because two is under four and the largest format was not requested.
        /// </summary>
        public static void ProcessPrepareData(
            PrepareEventArgs prepareEventArgs, int maxDisplayBars, int maxSecondaryDisplayBars,
            out List<SingleMeterBarInfo> displayBars, out List<SingleMeterBarInfo> secondaryDisplayBars,
            bool useLargestPossibleFormat = false)
        {
            displayBars = secondaryDisplayBars = null;

            // Any other event type asserts and leaves both outputs to become the empty lists set
            // at the end.
            var meterPrepareEventArgs = prepareEventArgs as MeterPrepareEventArgs;
            if (meterPrepareEventArgs == null)
            {
                PriroraAssert.Assert(false, "MeterFormatConverter.ProcessPrepareData given invalid prepare data of type " + prepareEventArgs.GetType());
            }
            else
            {
                var meterPrepareSourceInfo = meterPrepareEventArgs.SourceInfoList;

                // When everything fits and the largest format is not requested, no split by height
                // happens, so upper sources land in displayBars and the secondary list stays
                // empty.
                if (meterPrepareSourceInfo.Count <= maxDisplayBars && !useLargestPossibleFormat)
                {
                    displayBars = ProcessOneToOneDisplay(meterPrepareSourceInfo);
                }
                else if (maxSecondaryDisplayBars > 0)
                {
                    var meterPrepareSourceInfoLower = new List<MeterPrepareEventArgs.SourceInfo>();
                    var meterPrepareSourceInfoUpper = new List<MeterPrepareEventArgs.SourceInfo>();

                    // Extract separate list of upper source entries.
                    foreach (var source in meterPrepareSourceInfo)
                    {
                        // ZPos of exactly zero, or below zero, counts as lower.
                        if (source.FormattingInfo.ZPos > 0.0)
                            meterPrepareSourceInfoUpper.Add(source);
                        else
                            meterPrepareSourceInfoLower.Add(source);
                    }

                    displayBars = ProcessMeterDisplay(meterPrepareSourceInfoLower, maxDisplayBars, useLargestPossibleFormat);
                    // Passing true keeps upper sources out of the 5.1 layout and gives the other
                    // layouts their height labels.
                    secondaryDisplayBars = ProcessMeterDisplay(meterPrepareSourceInfoUpper, maxSecondaryDisplayBars, useLargestPossibleFormat, true);
                }
                else
                {
                    // With no secondary bars allowed, upper and lower sources are mixed into the
                    // same layout.
                    displayBars = ProcessMeterDisplay(meterPrepareSourceInfo, maxDisplayBars, useLargestPossibleFormat);
                }
            }

            // Both outputs started as null, and this replaces any remaining null with an empty
            // list.
            if (displayBars == null)
                displayBars = new List<SingleMeterBarInfo>();

            if (secondaryDisplayBars == null)
                secondaryDisplayBars = new List<SingleMeterBarInfo>();
        }

        /// <summary>
        /// Passes zero secondary bars, so all sources go through one layout and the secondary
        /// result is discarded.
        /// </summary>
        public static List<SingleMeterBarInfo> ProcessPrepareData(
            int maxDisplayBars,
            PrepareEventArgs prepareEventArgs,
            bool useLargestPossibleFormat = false)
        {
            List<SingleMeterBarInfo> displayBars, secondaryDisplayBars;
            ProcessPrepareData(prepareEventArgs, maxDisplayBars, 0, out displayBars, out secondaryDisplayBars, useLargestPossibleFormat);
            return displayBars;
        }

        /// <summary>
        /// An exact count match always gives one bar per source. With fewer sources than bars, the
        /// one-to-one layout is used unless the largest format is requested, in which case the
        /// downmix for maxBars applies. Example: 10 sources with maxBars 5 fail both tests and skip
        /// 5.1, which needs six, so they get the four-bar layout.
        /// </summary>
        private static List<SingleMeterBarInfo> ProcessMeterDisplay(List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, int maxBars, bool useLargestPossibleFormat, bool upperSources = false)
        {
            List<SingleMeterBarInfo> displayBars;
            int sourceCount = meterPrepareSourceInfo.Count;
            if (sourceCount == maxBars || (sourceCount < maxBars && !useLargestPossibleFormat))
            {
                displayBars = ProcessOneToOneDisplay(meterPrepareSourceInfo);
            }
            else if (maxBars >= 6 && !upperSources)
            {
                // Gives six bars however far maxBars exceeds six.
                displayBars = Process51Display(meterPrepareSourceInfo);
            }
            else if (maxBars >= 4)
            {
                displayBars = Process40Display(meterPrepareSourceInfo, upperSources);
            }
            else if (maxBars >= 2)
            {
                displayBars = ProcessStereoDisplay(meterPrepareSourceInfo, upperSources);
            }
            else
            {
                // A maxBars of one or less, including zero or negative values, puts every source
                // into a single bar.
                displayBars = ProcessAllToOneDisplay(meterPrepareSourceInfo, upperSources);
            }
            return displayBars;
        }

        /// <summary>
        /// Keeps input order, and each bar takes the source's own label and single meter entry. An
        /// empty input gives an empty list.
        /// </summary>
        private static List<SingleMeterBarInfo> ProcessOneToOneDisplay(List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo)
        {
            var displayBars = new List<SingleMeterBarInfo>();
            foreach (var info in meterPrepareSourceInfo)
            {
                var newInfo = new SingleMeterBarInfo()
                {
                    Label = info.FormattingInfo.Label
                };

                newInfo.MeterEntries.Add(info.MeterEntry);
                displayBars.Add(newInfo);
            }

            return displayBars;
        }

        /// <summary>
        /// Always returns exactly one bar, which holds no entries when the source list is empty.
        /// </summary>
        private static List<SingleMeterBarInfo> ProcessAllToOneDisplay(List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, bool upperSources = false)
        {
            var newInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "T" : string.Empty
            };

            foreach (var info in meterPrepareSourceInfo)
            {
                newInfo.MeterEntries.Add(info.MeterEntry);
            }

            var displayBars = new List<SingleMeterBarInfo>() { newInfo };

            return displayBars;
        }

        /// <summary>
        /// A source with XPos exactly zero is added to both bars, so a centred source drives L and
        /// R alike.
        /// </summary>
        private static List<SingleMeterBarInfo> ProcessStereoDisplay(List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, bool upperSources = false)
        {
            var displayBars = new List<SingleMeterBarInfo>();
            var leftInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "Lt" : "L"
            };

            displayBars.Add(leftInfo);

            var rightInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "Rt" : "R"
            };

            displayBars.Add(rightInfo);

            foreach (var info in meterPrepareSourceInfo)
            {
                if (info.FormattingInfo.XPos <= 0)
                    leftInfo.MeterEntries.Add(info.MeterEntry);

                if (info.FormattingInfo.XPos >= 0)
                    rightInfo.MeterEntries.Add(info.MeterEntry);
            }

            return displayBars;
        }

        private static List<SingleMeterBarInfo> Process40Display(List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo, bool upperSources = false)
        {
            var displayBars = new List<SingleMeterBarInfo>();

            var leftFrontInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "Ltf" : "L"
            };

            displayBars.Add(leftFrontInfo);

            var rightFrontInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "Rtf" : "R"
            };

            displayBars.Add(rightFrontInfo);

            var leftRearInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "Ltr" : "Ls"
            };

            displayBars.Add(leftRearInfo);

            var rightRearInfo = new SingleMeterBarInfo()
            {
                Label = upperSources ? "Rtr" : "Rs"
            };

            displayBars.Add(rightRearInfo);

            foreach (var info in meterPrepareSourceInfo)
            {
                var formatInfo = info.FormattingInfo;
                // Only YPos exactly zero counts as front; any other value, negative included, goes
                // to the rear bars. XPos zero feeds both sides.
                var isFront = formatInfo.YPos == 0;
                if (formatInfo.XPos <= 0)
                    (isFront ? leftFrontInfo : leftRearInfo).MeterEntries.Add(info.MeterEntry);

                if (formatInfo.XPos >= 0)
                    (isFront ? rightFrontInfo : rightRearInfo).MeterEntries.Add(info.MeterEntry);
            }

            return displayBars;
        }

        /// <summary>
        /// Bars come out in the order L, R, C, LF, Ls, Rs.
        /// </summary>
        private static List<SingleMeterBarInfo> Process51Display(List<MeterPrepareEventArgs.SourceInfo> meterPrepareSourceInfo)
        {
            var displayBars = new List<SingleMeterBarInfo>();
            var leftInfo = new SingleMeterBarInfo()
            {
                Label = "L"
            };

            displayBars.Add(leftInfo);

            var rightInfo = new SingleMeterBarInfo()
            {
                Label = "R"
            };

            displayBars.Add(rightInfo);

            var centreInfo = new SingleMeterBarInfo()
            {
                Label = "C"
            };

            displayBars.Add(centreInfo);

            var lfeInfo = new SingleMeterBarInfo()
            {
                Label = "LF"
            };

            displayBars.Add(lfeInfo);

            var leftSurroundInfo = new SingleMeterBarInfo()
            {
                Label = "Ls"
            };

            displayBars.Add(leftSurroundInfo);

            var rightSurroundInfo = new SingleMeterBarInfo()
            {
                Label = "Rs"
            };

            displayBars.Add(rightSurroundInfo);

            foreach (var info in meterPrepareSourceInfo)
            {
                var formatInfo = info.FormattingInfo;
                // Sources whose component type is neither Sub nor UserMeter are added to no bar.
                if (formatInfo.ComponentType == FormatComponentType.Sub)
                {
                    lfeInfo.MeterEntries.Add(info.MeterEntry);
                }
                else if (formatInfo.ComponentType == FormatComponentType.UserMeter)
                {
                    // Front sources split three ways by the sign of XPos, with centre taking
                    // exactly zero. Rear sources with XPos zero feed both surround bars.
                    if (formatInfo.YPos == 0)
                    {
                        if (formatInfo.XPos < 0)
                        {
                            leftInfo.MeterEntries.Add(info.MeterEntry);
                        }
                        else if (formatInfo.XPos > 0)
                        {
                            rightInfo.MeterEntries.Add(info.MeterEntry);
                        }
                        else
                        {
                            centreInfo.MeterEntries.Add(info.MeterEntry);
                        }
                    }
                    else
                    {
                        if (formatInfo.XPos <= 0)
                            leftSurroundInfo.MeterEntries.Add(info.MeterEntry);

                        if (formatInfo.XPos >= 0)
                            rightSurroundInfo.MeterEntries.Add(info.MeterEntry);
                    }
                }
            }

            return displayBars;
        }
    }
}
