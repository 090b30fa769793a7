
namespace PRIRORA.NetworkTypes.Routing
{
    /// <summary>
    /// These strings are matched as SnapshotData.Arguments entries, so changing the text changes
    /// which loads they affect.
    /// </summary>
    public static class RoutingSnapshotHelper
    {
        /// <summary>
        /// Recommended <see cref="SnapshotData.Arguments"/> entry used in <see cref="Routing.Load.RoutingConfigurationLoadCommand"/> which excludes Dante routes from snapshot restoration.
        /// </summary>
        public const string LoadWithoutDanteRoutesArg = "WithoutDanteRoutes";
        /// <summary>
        /// Recommended <see cref="SnapshotData.Arguments"/> entry used in <see cref="Routing.Load.RoutingConfigurationLoadCommand"/> which adds true ownership of the 'Monitor' section to surfaces.
        /// </summary>
        public const string LoadWithOwnershipOverride = "WithOwnershipOverride";
    }
}
