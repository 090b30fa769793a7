/*
 * Decides, for each AutoSection, whether automation filtering applies and whether recall
 * protection may be added on top. Both answers come from two static sets built once when the type
 * initializes. The filterable set joins a fixed core list with sections that are added only when
 * the matching Options flags are set at that moment. Recall protection needs a section to be in
 * both sets, so the answer depends on the product family as well as on the fixed recall-safe list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.NetworkTypes
{
    public static class AutoSectionHelper
    {
        /// <summary>
        /// Declared before the filterable set because static initializers run in textual order;
        /// placed below it, this field would still be null when the Concat calls read it, and
        /// Concat would throw.
        /// </summary>
        static readonly AutoSection[] s_emptyAutoSectionArray = Array.Empty<AutoSection>();

        /// <summary>
        /// The Options flags are read only here, so changing them later does not change the set.
        /// Live family is tested before broadcast family, so if both were true only the live-family
        /// sections would be added.
        /// </summary>
        static readonly HashSet<AutoSection> s_automationFilterableAutoSections = new HashSet<AutoSection>(
            new[]
                {
                    AutoSection.BusSettings,
                    AutoSection.Delay,
                    AutoSection.DisplaySettings,
                    AutoSection.DspAuxBusRouting,
                    AutoSection.DspMasterBusRouting,
                    AutoSection.DspStemBusRouting,
                    AutoSection.EQ,
                    AutoSection.Fader,
                    AutoSection.Filter,
                    AutoSection.Format,
                    AutoSection.FxParams,
                    AutoSection.FxType,
                    AutoSection.FxParamsShowfileSceneOnly,
                    AutoSection.Input,
                    AutoSection.Inserts,
                    AutoSection.Labels,
                    AutoSection.Layers,
                    AutoSection.Matrix,
                    AutoSection.Mute,
                    AutoSection.Output,
                    AutoSection.Panning,
                    AutoSection.Solo,
                    AutoSection.VcaGrouping,
                    AutoSection.PathMute,
                }
                .Concat(Options.Options.IsLiveFamily
                    ? new[] {
                        AutoSection.DryAuxBusRouting,
                        AutoSection.DryMasterBusRouting,
                        AutoSection.DryStemBusRouting,
                        AutoSection.AllPassFilter,
                        AutoSection.Compressor,
                        AutoSection.Gate,
                    }
                    : Options.Options.IsBroadcastFamily
                        ? new[] {
                            AutoSection.Dynamics1,
                            AutoSection.Dynamics2,
                            AutoSection.TrackBusRouting,
                            AutoSection.MixMinusBusRouting,
                            AutoSection.AutoMix,
                            AutoSection.Afv,
                            AutoSection.Fader2,
                        }
                        : Array.Empty<AutoSection>())
                .Concat(new[] {AutoSection.ProcessingOrder})
                .Concat(Options.Options.HasPathLive
                    ? new[] {AutoSection.PathLive}
                    : s_emptyAutoSectionArray
                )
                .Concat(Options.Options.HasBackfeedBusControl
                    ? new[] {AutoSection.BackfeedControl}
                    : s_emptyAutoSectionArray
                )
                .Concat(Options.Options.SupportsOscControl
                    ? new[] {AutoSection.Osc}
                    : s_emptyAutoSectionArray
                )
            );

        /// <summary>
        /// Not every section listed here is filterable on every product: Fader2, Dynamics1 and
        /// Dynamics2 join the filterable set only for the broadcast family, and AllPassFilter,
        /// Compressor and Gate only for the live family.
        /// </summary>
        static readonly HashSet<AutoSection> s_recallSafeAutoSections = new HashSet<AutoSection>(new[]
            {
                AutoSection.Delay,
                AutoSection.EQ,
                AutoSection.Fader,
                AutoSection.Fader2,
                AutoSection.Filter,
                AutoSection.Input,
                AutoSection.PathMute,
                AutoSection.Panning,
                AutoSection.AllPassFilter,
                AutoSection.Compressor,
                AutoSection.Gate,
                AutoSection.Dynamics1,
                AutoSection.Dynamics2,
            });

        public static bool AutomationFilterable(this AutoSection autoSection)
        {
            return s_automationFilterableAutoSections.Contains(autoSection);
        }

        /// <summary>
        /// Used to identify on which AutoSections dynamic recall protect may be applied.
        /// Note that if an AutoSection is NOT automationFilterable it cannot be recall protectable either.
        /// </summary>
        public static bool AutomationRecallProtectable(this AutoSection autoSection)
        {
            // Example: if IsLiveFamily was true at type initialization, Compressor is in both sets
            // and gives true, while Fader2 is only in the recall-safe set and gives false.
            return s_automationFilterableAutoSections.Contains(autoSection) && s_recallSafeAutoSections.Contains(autoSection);
        }
    }
}
