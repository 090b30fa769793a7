/*
 * Turns the state of a plugin V-Pot LED into an automation mode. The constructor assigns an
 * automatic control to the given LED function, and each LED display value it receives is sent on
 * as Write when the LED is on, or Read otherwise.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    internal class HuiPluginModeAutoWriteStateAssignerFunction
        : ReadonlyEnumAssignerFunction<DawAutoMode>
    {
        internal HuiPluginModeAutoWriteStateAssignerFunction(string name,
                                                             AssignerRegularity regularity,
                                                             int regular,
                                                             FunctionId pluginVPotLedFuncId)
            : base(name, regularity, regular)
        {
            var autoEventAssignerControl =
                new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic, 0);
            autoEventAssignerControl.DisplayChanged += PluginVPotLedDisplayChanged;
            Assigner.TheAssigner
                    .AssignById(autoEventAssignerControl.Id, pluginVPotLedFuncId);
        }

        /// <summary>
        /// Values that are not LED values are ignored, so only LED updates change the reported
        /// mode; any status other than On maps to Read.
        /// </summary>
        private void PluginVPotLedDisplayChanged(object sender, ValueEventArgs e)
        {
            var ledValueEventArgs = e as LedValueEventArgs;
            if (ledValueEventArgs == null)
            {
                return;
            }

            var outputValue = EnumValueEventArgs<DawAutoMode>.GetEnumValueEventArgs(
                                                                                  ledValueEventArgs.LedStatus == LedStatus.On
                                                                                      ? DawAutoMode.Write
                                                                                      : DawAutoMode.Read);
            SendToDisplays(outputValue);
        }
    }
}
