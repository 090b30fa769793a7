/*
 * Routes each scribble label to the label generator as temporary name text, and ignores
 * select-assign mode changes.
 */
using System;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiSendModeTempNameScibbleGenerator : NameScribbleHandler
    {
        public HuiSendModeTempNameScibbleGenerator(int port, SelectAssignModeHandler modeHandler, NameValueLabelGenerator generator)
            : base(port, modeHandler, generator)
        {
        }

        public override void HandleScribbleLabel(int regular, string text)
        {
            NameValueLabelGenerator.SetTempNameText(regular, text);
        }

        /// <summary>
        /// The empty body means a mode change triggers nothing in this handler.
        /// </summary>
        protected override void SelectAssignModeChanged(object sender, EventArgs e)
        {
        }
    }
}
