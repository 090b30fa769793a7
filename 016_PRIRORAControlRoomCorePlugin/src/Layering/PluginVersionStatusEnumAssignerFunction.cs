/*
 * Fixes the read-only enum assigner function to PluginVersionStatus values; the constructor passes
 * every argument unchanged to the base, with legends left null unless given.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.PluginController;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginVersionStatusEnumAssignerFunction : ReadonlyEnumAssignerFunction<PluginVersionStatus>
    {
        public PluginVersionStatusEnumAssignerFunction(string name, AssignerRegularity regularity, int regular,
            int index, PluginVersionStatus initialValue, string[] legends = null) : base(name, regularity, regular, index,
            initialValue, legends)
        {
        }
    }
}
