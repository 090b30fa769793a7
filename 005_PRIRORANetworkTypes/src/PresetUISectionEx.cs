/*
 * Maps the PresetUISection enum to AutoSection arrays, file extensions and display names, and
 * answers which sections may be stored or recalled. The family-dependent methods test
 * Options.Options.IsLiveFamily first and IsBroadcastFamily second, then use one of two parallel
 * pairs of a map and a valid-section list. If neither flag is set they throw
 * InvalidOperationException. The file extension table does not depend on family and also feeds the
 * reverse lookup from extension back to section. All tables are static readonly and filled at type
 * initialisation, so a new enum value needs its entries added here by hand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Enum Extensions to add mappings to and from PresetUISection enum and arrays of AutoSection (the former belongs to
    /// the UI project, the latter is a network-safe construct used in communication).
    /// </summary>
    public static class PresetUISectionEx
    {
        #region members

        /// <summary>
        /// Used only by GetFileExtension, to report a section that has no registered extension.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PresetUISectionEx");

        /// <summary>
        /// Live-family map from each UI section to the AutoSection values it covers.
        /// GetAutoSections returns these arrays themselves, so every caller shares the same
        /// instance. A section with no entry here, such as Dynamics1, makes GetAutoSections throw
        /// on live hosts. WholePath expands to thirteen AutoSections covering the full processing
        /// path.
        /// </summary>
        private static readonly Dictionary<PresetUISection, AutoSection[]> s_livePresetAutoSectionMap = new Dictionary
            <PresetUISection, AutoSection[]>
        {
            // based currently on: FileExtFromSection
            { PresetUISection.Fader, new[] { AutoSection.Fader, AutoSection.Solo } },
            { PresetUISection.Equaliser, new[] { AutoSection.EQ, AutoSection.Filter } },
            { PresetUISection.EqualiserBands, new[] { AutoSection.EQ } },
            { PresetUISection.EqualiserFilters, new[] { AutoSection.Filter } },
            { PresetUISection.Compressor, new[] { AutoSection.Compressor } },
            { PresetUISection.Gate, new[] { AutoSection.Gate } },
            { PresetUISection.DelayTime, new[] { AutoSection.Delay } },
            { PresetUISection.DelayFilter, new[] { AutoSection.AllPassFilter } },
            { PresetUISection.Panner, new[] { AutoSection.Panning } },
            { PresetUISection.Input, new[] { AutoSection.Input } },
            { PresetUISection.Inserts, new[] { AutoSection.Inserts } },
            { PresetUISection.VcaGrouping, new[] { AutoSection.VcaGrouping } },
            { PresetUISection.WholePath, new[] { AutoSection.Input, AutoSection.Labels, AutoSection.Delay, AutoSection.Filter, AutoSection.AllPassFilter,
                                                 AutoSection.EQ, AutoSection.Compressor, AutoSection.Gate, AutoSection.Inserts,
                                                 AutoSection.Fader, AutoSection.Panning, AutoSection.VcaGrouping, AutoSection.Output } },
            { PresetUISection.Labels, new[] { AutoSection.Labels } },
        };

        /// <summary>
        /// Sections a live host may store or recall, in the order GetValidPresetUISections returns
        /// them. Equaliser and WholePath are mapped above but are absent here. For those two,
        /// IsPresetUISectionValidForConsoleFamily returns false while GetAutoSections still returns
        /// an array.
        /// </summary>
        private static readonly List<PresetUISection> s_liveValidPresetUISections = new List<PresetUISection>
        {
            PresetUISection.Input,
            PresetUISection.Labels,
            PresetUISection.Fader,
            PresetUISection.Panner,
            PresetUISection.Inserts,
            PresetUISection.EqualiserFilters,
            PresetUISection.EqualiserBands,
            PresetUISection.Gate,
            PresetUISection.Compressor,
            PresetUISection.DelayFilter,
            PresetUISection.DelayTime,
            PresetUISection.VcaGrouping
        };

        /// <summary>
        /// Broadcast-family counterpart of the live map. Here Fader covers five AutoSections
        /// including VcaGrouping, Input also carries Output, and Flow maps to ProcessingOrder.
        /// Dynamics1 and Dynamics2 appear instead of Compressor and Gate, which have no entry, so
        /// those two throw on broadcast hosts.
        /// </summary>
        private static readonly Dictionary<PresetUISection, AutoSection[]> s_broadcastPresetAutoSectionMap = new Dictionary
            <PresetUISection, AutoSection[]>
        {
            // based currently on: FileExtFromSection
            // The Autosection[] form is actually independent of sub-family (iDX vs T/Duality(PRIRORA 360)) because it is only needed for realtime preset loading
            { PresetUISection.Fader, new[] { AutoSection.Fader, AutoSection.Solo, AutoSection.AutoMix,
                                             AutoSection.VcaGrouping, AutoSection.Fader2 } },
            { PresetUISection.Equaliser,        new[] { AutoSection.EQ, AutoSection.Filter } },
            { PresetUISection.EqualiserBands,   new[] { AutoSection.EQ } },
            { PresetUISection.EqualiserFilters, new[] { AutoSection.Filter } },
            { PresetUISection.Dynamics1,        new[] { AutoSection.Dynamics1 } },
            { PresetUISection.Dynamics2,        new[] { AutoSection.Dynamics2 } },
            { PresetUISection.DelayTime,        new[] { AutoSection.Delay } },
            { PresetUISection.Panner,           new[] { AutoSection.Panning } },
            { PresetUISection.Input,            new[] { AutoSection.Input, AutoSection.Output } },
            { PresetUISection.Flow,             new[] { AutoSection.ProcessingOrder } },
            { PresetUISection.Labels,           new[] { AutoSection.Labels } },
        };

        /// <summary>
        /// Sections a broadcast host may store or recall. Equaliser is mapped above but left out
        /// here, so it is rejected as a store or recall choice.
        /// </summary>
        private static readonly List<PresetUISection> s_broadcastValidPresetUISections = new List<PresetUISection>
        {
            PresetUISection.Input,
            PresetUISection.Labels,
            PresetUISection.Flow,
            PresetUISection.Fader,
            PresetUISection.Panner,
            PresetUISection.EqualiserFilters,
            PresetUISection.EqualiserBands,
            PresetUISection.Dynamics1,
            PresetUISection.Dynamics2,
            PresetUISection.DelayTime
        };

        // NB The i-DX extensions are all without any '_n' captical 'L' suffix, since this was no longer lockable and
        // suffix meaning could no longer be decoded
        private static readonly Dictionary<PresetUISection, string> s_fileExtFromSection = new Dictionary
            <PresetUISection, string>
        {
            { PresetUISection.None, "" },
            { PresetUISection.Fader, ".fader" },
            { PresetUISection.Equaliser, ".eq" },
            { PresetUISection.EqualiserBands, ".eqband" },
            { PresetUISection.EqualiserFilters, ".eqfilt" },
            { PresetUISection.Dynamics, ".dyn" },
            { PresetUISection.Dynamics1, ".dyn1" },
            { PresetUISection.Dynamics2, ".dyn2" },
            { PresetUISection.Compressor, ".comp" },
            { PresetUISection.Gate, ".gate" },
            { PresetUISection.DelayTime, ".deltime" },
            { PresetUISection.DelayFilter, ".delfilt" },
            { PresetUISection.Flow, ".flow" },
            { PresetUISection.Panner, ".pan" },
            { PresetUISection.Input, ".input" },
            { PresetUISection.MuteGroupVca, ".mutegpvca" },
            { PresetUISection.Inserts, ".insert" },
            { PresetUISection.WholePath, ".path" },
            { PresetUISection.Labels, ".name" },
            { PresetUISection.Path, ".pathstore" },
            { PresetUISection.VcaGrouping, ".vcagrp" },
        };

        #region control and GUI functions

        /// <summary>
        /// Get the autosection array of single section suitable for given preset type
        /// </summary>
        /// <param name="pathElem"></param>
        /// <returns></returns>
        public static AutoSection[] GetAutoSections(this PresetUISection pathElem)
        {
            // Live is tested before broadcast, so if both flags were true the live tables would be
            // used.
            if (Options.Options.IsLiveFamily)
            {
                // Checking ContainsKey before indexing means an unmapped section raises
                // InvalidOperationException rather than the dictionary's KeyNotFoundException.
                if (s_livePresetAutoSectionMap.ContainsKey(pathElem))
                    return s_livePresetAutoSectionMap[pathElem];
                throw new InvalidOperationException($"Bad preset type");
            }

            // Reached only when the live flag is false.
            if (Options.Options.IsBroadcastFamily) // includes os iDX, T, Duality
            {
                if (s_broadcastPresetAutoSectionMap.ContainsKey(pathElem))
                    return s_broadcastPresetAutoSectionMap[pathElem];
                throw new InvalidOperationException($"Bad preset type");
            }
            // Reached when neither family flag is set; there is no default table to fall back on.
            throw new InvalidOperationException($"Cannot determine console family");
        }

        /// <summary>
        /// Queries whether it's valid to store/recall a given preset UI section choice on the current host family
        /// </summary>
        /// <param name="pathElem"></param>
        /// <returns></returns>
        public static bool IsPresetUISectionValidForConsoleFamily(this PresetUISection pathElem)
        {
            // Linear search over a list of at most twelve entries; an unlisted section, including
            // None, gives false.
            if (Options.Options.IsLiveFamily)
                return s_liveValidPresetUISections.Contains(pathElem);
            if (Options.Options.IsBroadcastFamily) // includes os iDX, T, Duality
                return s_broadcastValidPresetUISections.Contains(pathElem);
            // An undetermined family is treated as an error here, not as a false answer.
            throw new InvalidOperationException($"Cannot determine console family for preset UI section validation");
        }

        /// <summary>
        /// Returns a list of the preset UI sections that are valid to store/recall a given preset UI section choice on the current host family
        /// </summary>
        /// <returns></returns>
        public static IList<PresetUISection> GetValidPresetUISections()
        {
            // Returns the static list itself, not a copy. A caller that adds or removes entries
            // therefore changes the result for every later caller and for
            // IsPresetUISectionValidForConsoleFamily.
            if (Options.Options.IsLiveFamily)
                return s_liveValidPresetUISections;
            if (Options.Options.IsBroadcastFamily) // includes os iDX, T, Duality
                return s_broadcastValidPresetUISections;
            throw new InvalidOperationException($"Cannot determine console family for preset UI section list");
        }

        #endregion


        /// <summary>
        /// Converts the sections to their enum names, for example broadcast Equaliser gives "EQ"
        /// and "Filter". It throws in every case where GetAutoSections throws.
        /// </summary>
        public static List<string> GetAutoSectionsStringList(this PresetUISection pathElem)
        {
            return pathElem.GetAutoSections().Select(autoSection => autoSection.ToString()).ToList();
        }

        /// <summary>
        /// Give a PresetUISection element, retrieve the associated file extension for the associated preset file
        /// </summary>
        /// <param name="pathElem"></param>
        /// <returns></returns>
        public static String GetFileExtension(this PresetUISection pathElem)
        {
            // Family-independent: the same extension serves live and broadcast hosts.
            if (s_fileExtFromSection.ContainsKey(pathElem))
                return s_fileExtFromSection[pathElem];
            // A missing entry is logged at Error level and an empty string is returned instead of
            // throwing, so callers keep running.
            s_trace.TraceEvent(TraceEventType.Error, 0, $"GetFileExtension: no registered file extension suffix for {pathElem}");
            return "";
        }

        /// <summary>
        /// Full display name, for use in full sentence descriptions.
        /// </summary>
        /// <param name="pathElem"></param>
        /// <returns></returns>
        public static string FullDisplayName(this PresetUISection pathElem)
        {
            // Returns user-facing text that can differ from the enum name, for example Labels
            // reads "Name, Eyeconix, Colour" and Flow reads "Process Order".
            switch (pathElem)
            {
                case PresetUISection.Fader:
                    return "Fader";
                case PresetUISection.Equaliser:
                    return "EQ and Filters";
                case PresetUISection.EqualiserBands:
                    return "EQ Bands";
                case PresetUISection.EqualiserFilters:
                    return "Filters";
                case PresetUISection.Dynamics:
                    return "Dynamics";
                case PresetUISection.Dynamics1:
                    return "Dynamics 1";
                case PresetUISection.Dynamics2:
                    return "Dynamics 2";
                case PresetUISection.Compressor:
                    return "Compressor";
                case PresetUISection.Gate:
                    return "Gate";
                case PresetUISection.DelayTime:
                    return "Delay Time";
                case PresetUISection.DelayFilter:
                    return "Delay All Pass";
                case PresetUISection.Flow:
                    return "Process Order";
                case PresetUISection.Panner:
                    return "Panner";
                case PresetUISection.Input:
                    return "Input";
                case PresetUISection.MuteGroupVca:
                    return "Mute group VCA";
                case PresetUISection.Inserts:
                    return "Inserts";
                case PresetUISection.WholePath:
                    return "Path Processing";
                case PresetUISection.Labels:
                    return "Name, Eyeconix, Colour";
                case PresetUISection.Path:
                    return "Path";
                case PresetUISection.VcaGrouping:
                    return "VCA Grouping";
                default:
                    // Values without a case fall back to "Unknown:" plus the enum name, so
                    // unlisted members still display something.
                    return "Unknown:" + pathElem.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Inverts s_fileExtFromSection so that a preset file's extension, such as ".eqband", can
        /// be turned back into EqualiserBands.
        /// </summary>
        public static Dictionary<string, PresetUISection> MakeReverseLookupDictionary()
        {
            return s_fileExtFromSection.MakeReverseLookup(false);
        }
    }
}
