/*
 * Pairs a plugin instance with a flag recording whether its functions have been created; the flag
 * starts false and is set later by its holder.
 */
using PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginInstanceAndFunctionCreatedStatus
    {
        public PluginInstanceValueEventArgs Instance { get; }

        public bool FunctionsCreated { get; set; }

        public PluginInstanceAndFunctionCreatedStatus(PluginInstanceValueEventArgs instance)
        {
            Instance = instance;
        }

        public override string ToString()
        {
            return $"{Instance} [Funcs Created: {FunctionsCreated}]";
        }
    }
}
