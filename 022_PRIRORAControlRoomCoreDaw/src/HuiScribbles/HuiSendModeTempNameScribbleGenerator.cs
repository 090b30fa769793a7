/*
 * Routes scribble label text into the generator's temporary name text and does nothing on
 * Select-Assign mode changes, so a mode switch leaves temporary names alone.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiSendModeTempNameScribbleGenerator
        : NameScribbleHandler
    {
        public HuiSendModeTempNameScribbleGenerator(int port, SelectAssignModeHandler modeHandler, NameValueLabelGenerator generator)
            : base(port, modeHandler, generator)
        {
        }

        /// <summary>
        /// Empty on purpose in effect: unlike the default-name generator, no names are rewritten
        /// here.
        /// </summary>
        protected override void SelectAssignModeChanged(object sender, EventArgs e)
        {
        }

        public override void HandleScribbleLabel(int regular, string text)
        {
            NameValueLabelGenerator.SetTempNameText(regular, text);
        }
    }
}
