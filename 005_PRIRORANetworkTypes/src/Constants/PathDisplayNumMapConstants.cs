namespace PRIRORA.NetworkTypes.Constants
{
    using System.Collections.Generic;
    using System.Linq;
    using Options;

    /// <summary>
    /// Provides constant data regarding the logic of mapping path display numbers.
    /// </summary>
    /// <remarks>
    /// A list of mapped regularities are provided that should be iterated through. In this way, future proofing is
    /// integrated, and as new path types are added, new regularities need only be added here.
    /// </remarks>
    public static class PathDisplayNumMapConstants
    {
        /// <summary>
        /// Defines a constant value indicating that no display number exists.
        /// </summary>
        public const int NoDisplayNumber = -1;

        /// <summary>
        /// Contains a list of mapped regularities and their display number settings.
        /// </summary>
        public static readonly List<MapConfigData> MappedRegularities;

        /// <summary>
        /// The list is built once, when the type is first used. Option values read here are fixed
        /// for the process lifetime.
        /// </summary>
        static PathDisplayNumMapConstants()
        {
            // Entries are appended in a fixed order, and the resulting list order is the order
            // consumers iterate in.
            var coreMappedRegularities = new[]
            {
                new MapConfigData() { Regularity = AssignerRegularity.PerChan, MapMode = MapMode.Configurable },
                new MapConfigData() { Regularity = AssignerRegularity.PerAux, MapMode = MapMode.Configurable },
                new MapConfigData() { Regularity = AssignerRegularity.PerStem, MapMode = MapMode.Configurable },
                new MapConfigData() { Regularity = AssignerRegularity.PerMaster, MapMode = MapMode.Configurable },
                new MapConfigData() { Regularity = AssignerRegularity.PerVca, MapMode = MapMode.System },
            };

            var coreMappings = coreMappedRegularities;

            if (Options.HasDryPaths)
            {
                // This starts from the core array, so it must stay the first optional block. Later
                // blocks build on coreMappings.
                coreMappings = coreMappedRegularities.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerDryChan, MapMode = MapMode.Configurable },
                    new MapConfigData() { Regularity = AssignerRegularity.PerDryAux, MapMode = MapMode.Configurable },
                    new MapConfigData() { Regularity = AssignerRegularity.PerDryStem, MapMode = MapMode.Configurable },
                    new MapConfigData() { Regularity = AssignerRegularity.PerDryMaster, MapMode = MapMode.Configurable }
                }).ToArray();
            }

            if (Options.HasMatrices)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerMatrixChan, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasDawControl)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerDawChan, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.SupportsOscControl)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerOscControlPath, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasTalkbackPaths)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerTalkbackChan, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasTrackBusPaths)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerTrackBus, MapMode = MapMode.Configurable }
                }).ToArray();
            }

            if (Options.HasMixMinusPaths)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerMixMinus, MapMode = MapMode.Configurable }
                }).ToArray();
            }

            if (Options.HasSoloBussesAndChans)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerSoloChan, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasAflPflBusPaths)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerAflBus, MapMode = MapMode.System },
                    new MapConfigData() { Regularity = AssignerRegularity.PerPflBus, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasTonePaths)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerToneBus, MapMode = MapMode.Configurable, SetFirstN = 1 }
                }).ToArray();
            }

            if (Options.HasIdentPaths)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerIdentBus, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasStudioMonitors)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerStudioMonitor, MapMode = MapMode.System }
                }).ToArray();
            }

            if (Options.HasMonitorSection)
            {
                coreMappings = coreMappings.Concat(new[]
                {
                    new MapConfigData() { Regularity = AssignerRegularity.PerMonitorSection, MapMode = MapMode.System }
                }).ToArray();
            }

            // Copied into a List, which is public and mutable; any changes to it are seen by every
            // caller.
            MappedRegularities = new List<MapConfigData>(coreMappings);
        }

        /// <summary>
        /// Represents a single record of mapping configuration data.
        /// </summary>
        public struct MapConfigData
        {
            /// <summary>
            /// Gets or sets the regularity that this mapping applies to.
            /// </summary>
            public AssignerRegularity Regularity { get; set; }

            /// <summary>
            /// Gets or sets the process by which path display numbers are mapped.
            /// </summary>
            public MapMode MapMode { get; set; }

            /// <summary>
            /// Gets or sets a value indicating that only the first N paths of the regularity should be displayable.
            /// </summary>
            /// <remarks>
            /// When this value is NULL all paths of the regularity are displayable.
            /// </remarks>
            public int? SetFirstN { get; set; }
        }

        /// <summary>
        /// Provides an enumeration of methods that may be utilised to achieve path display number mapping.
        /// </summary>
        public enum MapMode
        {
            /// <summary>
            /// Configurable paths have their display numbers mapped based upon their priority configuration.
            /// </summary>
            /// <example>
            /// For example:
            /// 1. Query for paths of type X.
            /// 2. Order them by priority number.
            /// 3. Iterate through the list assigning consecutive numbers (e.g. 1, 2, 3...)
            /// </example>
            Configurable,

            /// <summary>
            /// System paths have their display numbers mapped based upon the regularity and not configuration.
            /// </summary>
            /// <example>
            /// For example:
            /// 1. Query for paths of type X.
            /// 2. Order them by their index number.
            /// 3. Set the display number of all paths to match the index number.
            /// </example>
            System
        }
    }
}
