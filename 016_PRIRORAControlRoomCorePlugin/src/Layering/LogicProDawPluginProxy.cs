using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Plugin.Layering {
    /// <summary>
    /// Logic variant that adds a track-info test to displayability.
    /// </summary>
    public class LogicProDawPluginProxy : VstAuDawPluginProxy {
        public LogicProDawPluginProxy(PluginInstantiationData instantiationData) : base(instantiationData) {}

        // For Logic, assume until further information arrives that both mmLegs and disabled tracks have valid DAW ordering.
        // This is required because Logic does supply track index values for such plugins.
        // Solo mute status suggests that is actually true.
        public override bool IsDisplayable() {
            return base.IsDisplayable() && IsValidLogicProPluginForDisplaying();
        }

        private bool IsValidLogicProPluginForDisplaying() {
            // Shown only after the DAW has given a track index or a non-empty track name has
            // arrived.
            return (Ordering == OrderingScheme.AutomaticByDaw) || (TrackName?.Length > 0);
        }
    }
}
