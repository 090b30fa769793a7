/*
 * Callbacks telling an implementer when adjustment of a given AudioParameterAssignerFunction
 * starts and when it ends.
 */
using PRIRORA.ControlRoomCore.Plugin.Functions;

namespace PRIRORA.ControlRoomCore.Plugin
{
    internal interface IProcessesFunctionAdjustment
    {
        void AdjustmentStarted(AudioParameterAssignerFunction adjustedFunction);
        void AdjustmentEnded(AudioParameterAssignerFunction adjustedFunction);
    }
}
