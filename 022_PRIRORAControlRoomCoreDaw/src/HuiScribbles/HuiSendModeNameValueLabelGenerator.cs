/*
 * Builds the send-mode name/value scribbles for a port under the function name "NameValue" and
 * attaches the send-mode default and temporary name handlers. Unlike the channel-mode generator,
 * it creates no hold switches or LEDs.
 */
namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiSendModeNameValueLabelGenerator : NameValueLabelGenerator
    {
        public HuiSendModeNameValueLabelGenerator(int port, SelectAssignModeHandler modeHandler) : base(port)
        {
            CreateNameValueScribbleFunctions("NameValue");

            DefaultNameValueScribHandler = new HuiSendModeDefaultNameScribbleGenerator(PortRegular, modeHandler, this);
            TempNameValueScribHandler = new HuiSendModeTempNameScribbleGenerator(PortRegular, modeHandler, this);
        }
    }
}
