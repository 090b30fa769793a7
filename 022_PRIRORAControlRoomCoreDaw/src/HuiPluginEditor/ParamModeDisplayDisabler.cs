using System;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    ///     Turns off the displays if the user's DAW is in and stays in Plugin Edit Select mode.
    ///     The assumption is that the upper scribble will show an error message.
    /// </summary>
    public class ParamModeDisplayDisabler
    {
        /// <summary>
        /// This LED function is on only while the upper scribble is in WaitingForParams mode and
        /// off in every other mode.
        /// </summary>
        private readonly ReadonlyLedAssignerFunction m_upperZoneIsWaitingForDawParamsFunc;

        public ParamModeDisplayDisabler(FunctionId functionId,
                                        ScribbleMessageProcessor scribbleMessageProcessor)
        {
            m_upperZoneIsWaitingForDawParamsFunc = new ReadonlyLedAssignerFunction(functionId);
            scribbleMessageProcessor.UpperScribbleModeChanged +=
                ScribbleMessageProcessor_UpperScribbleModeChanged;
        }

        private void ScribbleMessageProcessor_UpperScribbleModeChanged(object sender,
                                                                       EventArgs e)
        {
            // The sender is assumed to be a ScribbleMessageProcessor; a hard cast throws if any
            // other sender raises the event.
            var processor = (ScribbleMessageProcessor) sender;
            var scribbleMode = processor.UpperScribbleMode;
            var ledStatus = scribbleMode == UpperScribbleMode.WaitingForParams
                                ? LedStatus.On
                                : LedStatus.Off;

            m_upperZoneIsWaitingForDawParamsFunc.SendLedStatusToDisplays(ledStatus);
        }
    }
}
