using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    /// <summary>
    /// Selector value to index conversions that the tile groups hand to
    /// PRIRORA.AssignerLib.Adaptors.FunctionForwardingAssignerFunction&lt;T&gt;.
    /// </summary>
    public static class FunctionForwardingAssignerFunction
    {
        /// <summary>
        /// A lit LED selects the second function (index 1), an unlit one the first (index 0).
        /// </summary>
        public static int ValueEventArgsToIndex(LedValueEventArgs args)
        {
            return args.LedStatus != LedStatus.Off ? 1 : 0;
        }

        /// <summary>
        /// The layer option's value is the index, so the switched functions are listed one per
        /// option value.
        /// </summary>
        public static int ValueEventArgsToIndex(EnumValueEventArgs<LayerOption> args)
        {
            return (int)args.EnumValue;
        }

        /// <summary>
        /// A layer whose target is the plugin mixer selects the second function (the plugin mixer
        /// page); any DAW target, or none, selects the first (the surface's own page).
        /// </summary>
        public static int ValueEventArgsToIndex(EnumValueEventArgs<LayeringTarget> args)
        {
            return args.EnumValue == LayeringTarget.PluginMixer ? 1 : 0;
        }
    }
}
