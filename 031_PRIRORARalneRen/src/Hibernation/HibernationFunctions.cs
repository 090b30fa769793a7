/*
 * Creates the per-console hibernation settings when the options allow surface hibernation. It
 * creates two persistent time inputs, for partial and full tile hibernation, and one persistent
 * switch for hibernating screens on timeout. The results of the constructors are not kept.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Options;

namespace PRIRORA.RalneRen.Hibernation
{
    public static class HibernationFunctions
    {
        /// <summary>
        /// Each default lies inside its own bounds: 60000 ≤ 600000 ≤ 7200000 for partial, and
        /// 300000 ≤ 1800000 ≤ 14400000 for full. The full default is three times the partial one.
        /// </summary>
        private const int DefaultPartialHibernationTime = 600000;
        private const int MinPartialHibernationTime = 60000;
        private const int MaxPartialHibernationTime = 7200000;
        private const int DefaultFullHibernationTime = 1800000;
        private const int MinFullHibernationTime = 300000;
        private const int MaxFullHibernationTime = 14400000;

        public static void MakeFunctions()
        {
            if (!Options.Options.SupportsSurfaceHibernation)
            {
                // When hibernation is unsupported, none of the three functions exist, and lookups
                // by these names find nothing.
                return;
            }

            // These names match the Core function ids that HibernationInputMonitor uses outside
            // the control-room family.
            new InputTimeFunction(
                name: "PartialTileHibernationTime",
                regularity: AssignerRegularity.PerConsole,
                regular: 0,
                index: 0,
                legends: new[] { "Part", "Partial Hibernation" },
                fileId: FileStorageFileId.PersistentFile,
                initValue: new RealValueEventArgs(DefaultPartialHibernationTime),
                groupedMin: MinPartialHibernationTime,
                groupedMax: MaxPartialHibernationTime);

            new InputTimeFunction(
                name: "FullTileHibernationTime",
                regularity: AssignerRegularity.PerConsole,
                regular: 0,
                index: 0,
                legends: new[] { "Full", "Full Hibernation" },
                fileId: FileStorageFileId.PersistentFile,
                initValue: new RealValueEventArgs(DefaultFullHibernationTime),
                groupedMin: MinFullHibernationTime,
                groupedMax: MaxFullHibernationTime);

            // ScreensAreHibernatingAssignerFunction assigns to this name to learn whether screens
            // should follow the full hibernation state.
            new HibernateScreensOnTimeoutGenericFunction(
                name: "HibernateScreensOnTimeout",
                regularity: AssignerRegularity.PerConsole,
                regular: 0,
                index: 0,
                fileId: FileStorageFileId.PersistentFile);
        }
    }
}
