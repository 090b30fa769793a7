/*
 * When the select/assign mode actually changes, sets the default name text of every label channel.
 * Pan and send-bus modes get the mode's user string, and any other mode gets empty text.
 * Notifications that leave the mode unchanged do nothing, and incoming scribble labels are
 * ignored.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    using System;

    public class HuiChannelModeDefaultNameScribbleGenerator : NameScribbleHandler
    {
        public HuiChannelModeDefaultNameScribbleGenerator(int port, SelectAssignModeHandler modeHandler, HuiChannelModeNameValueLabelGenerator generator) : base(port, modeHandler, generator)
        {
        }
        
        protected override void SelectAssignModeChanged(object sender, EventArgs e)
        {
            SetAllDefaultNames();
        }

        public override void HandleScribbleLabel(int regular, string text)
        {
        }

        private void SetAllDefaultNames()
        {
            // Empty text is what non-pan, non-send modes end up writing to every channel.
            string nameText = string.Empty;
            // Skips the update when the notification repeats the mode already in effect.
            if (ModeHandler.CurrentSelectAssignMode != ModeHandler.PreviousSelectAssignMode)
            {
                if (ModeHandler.CurrentSelectAssignMode.IsPan() || ModeHandler.CurrentSelectAssignMode.IsSendBus())
                {
                    nameText = ModeHandler.CurrentSelectAssignMode.ToUserString();
                }

                foreach (int regular in LabelRegulars)
                {
                    NameValueLabelGenerator.SetDefaultNameText(regular, nameText);
                }
            }
        }
    }
}
