using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiSendModeDefaultNameScribbleGenerator
        : NameScribbleHandler
    {
        public HuiSendModeDefaultNameScribbleGenerator(int port, SelectAssignModeHandler modeHandler, NameValueLabelGenerator generator)
            : base(port, modeHandler, generator)
        {
        }

        // when the Assign mode is changed, re-process the existing text for the new Assign mode
        // and if its a valid pan mode, update the Assign buffer
        protected override void SelectAssignModeChanged(object sender, EventArgs e)
        {
            // Nothing is done when the mode is re-sent unchanged, so the default text is not reset
            // by a repeat.
            if(ModeHandler.CurrentSelectAssignMode != ModeHandler.PreviousSelectAssignMode)
            {
                // Pan modes show their user name, for example "Pan R"; every other mode clears the
                // default text.
                var newText = ModeHandler.CurrentSelectAssignMode.IsPan() ? ModeHandler.CurrentSelectAssignMode.ToUserString() : "";
                foreach(var regular in LabelRegulars)
                {
                    NameValueLabelGenerator.SetDefaultNameText(regular, newText);
                }
            }
        }

        public override void HandleScribbleLabel(int regular, string text)
        {
            NameValueLabelGenerator.SetDefaultNameText(regular, text);
        }
    }
}
