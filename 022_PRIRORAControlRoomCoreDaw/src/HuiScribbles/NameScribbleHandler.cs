/*
 * Base for handlers that write name/value scribble labels for one port and react to select-assign
 * mode changes. The constructor fixes LabelRegulars from the port's channel regulars and
 * subscribes SelectAssignModeChanged to the mode handler's event. Derived classes supply only the
 * two abstract members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public abstract class NameScribbleHandler
        : IHandlesScribbbleLabels
    //=================================
    {
        protected NameScribbleHandler(int port, SelectAssignModeHandler modeHandler, NameValueLabelGenerator generator)
        {
            LabelRegulars = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(port).ToArray();
            ModeHandler = modeHandler;
            ModeHandler.SelectAssignModeChanged += SelectAssignModeChanged;
            NameValueLabelGenerator = generator;
        }

        protected NameValueLabelGenerator NameValueLabelGenerator { get; }
        protected SelectAssignModeHandler ModeHandler { get; }
        public IReadOnlyList<int> LabelRegulars { get; }

        protected abstract void SelectAssignModeChanged(object sender, EventArgs e);

        public abstract void HandleScribbleLabel(int regular, string text);
    }
}
