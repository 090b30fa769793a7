/*
 * Extension methods that render a FunctionGroupId or ControlGroupId as one line holding its name,
 * regularity and regular, separated by spaces.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixerGui
{
    public static class PluginMixerAssignerGroupExtensions
    {
        public static string ToShortString(this FunctionGroupId functionGroupId)
        {
            return
                    $"{functionGroupId.Name} {functionGroupId.Regularity} {functionGroupId.Regular}";
        }

        public static string ToShortString(this ControlGroupId controlGroupId)
        {
            return $"{controlGroupId.Name} {controlGroupId.Regularity} {controlGroupId.Regular}";
        }
    }
}
