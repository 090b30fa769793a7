/*
 * Shows each incoming scribble label as temporary name text on its channel for the generator's
 * fixed 3000 ms. In send-bus or pan modes, the text is first combined with the mode's user string
 * by ChannelViewNameEx. Select/assign mode changes are ignored.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    using System;
    using HuiChannelMode;

    public class HuiChannelModeTempNameScribbleGenerator : NameScribbleHandler
    {
        public HuiChannelModeTempNameScribbleGenerator(int port, SelectAssignModeHandler modeHandler, HuiChannelModeNameValueLabelGenerator generator) : base(port, modeHandler, generator)
        {
        }

        public override void HandleScribbleLabel(int regular, string text)
        {
            if (ModeHandler.CurrentSelectAssignMode.IsSendBus() || ModeHandler.CurrentSelectAssignMode.IsPan())
            {
                text = ChannelViewNameEx.GetFormattedParameterAndBusNameString(ModeHandler.CurrentSelectAssignMode.ToUserString(), text);
            }
            NameValueLabelGenerator.SetTempNameText(regular, text);
        }

        protected override void SelectAssignModeChanged(object sender, EventArgs e)
        {
        }
    }
}
