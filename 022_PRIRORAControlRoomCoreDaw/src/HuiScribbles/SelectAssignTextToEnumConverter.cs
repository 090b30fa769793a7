/*
 * Turns Select-Assign scribble text into a SelectAssignMode and publishes it through a read-only
 * enum function. A listener control gets the text once it is assigned to a function id. Each text
 * change is parsed with SelectAssignModeEx and, if it is recognised and is not Default, sent to
 * the function's displays. Unrecognised text is only logged as an error.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class SelectAssignTextToEnumConverter
    {
        private readonly int m_dawPortIndex;
        private readonly ScribbleTextAssignerControl m_selectAssignListenerControl;
        private readonly EnumAssignerFunction<SelectAssignMode> m_selectAssignModeFunction;
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("SelectAssignTextToEnumConverter", SourceLevels.Warning); 

        public SelectAssignTextToEnumConverter(string functionName, AssignerRegularity regularity, int dawPortIndex)
        {
            m_dawPortIndex = dawPortIndex;
            m_selectAssignModeFunction = new ReadonlyEnumAssignerFunction<SelectAssignMode>(functionName, regularity, m_dawPortIndex);
            // The listener's id is the function name plus ".ScribbleListener" on the same
            // regularity and port, which keeps it apart from the function's own id.
            m_selectAssignListenerControl =
                new ScribbleTextAssignerControl(new ControlId(functionName + ".ScribbleListener", regularity,m_dawPortIndex));

            m_selectAssignListenerControl.CurrentTextUpdated += OnSelectAssignTextUpdated;
        }

        public void AssignListenerControlToFunctionId(FunctionId fnId)
        {
            // Binds the listener control to fnId in the global assigner, so that function's text
            // reaches OnSelectAssignTextUpdated.
            Assigner.TheAssigner.AssignById(m_selectAssignListenerControl.Id, fnId);
        }

        private void OnSelectAssignTextUpdated(object sender, System.EventArgs e)
        {
            s_trace.TraceInformation(@"OnSelectAssignTextUpdated called with input text " + m_selectAssignListenerControl.CurrentText);

            SelectAssignMode selectAssignMode;
            if (SelectAssignModeEx.TryGetModeFromScribbleText(m_selectAssignListenerControl.CurrentText,
                out selectAssignMode))
            {
                // Default is recognised but not forwarded, so the last intercancelling mode stays
                // on the displays; e.g. "DFLT" returns without sending, while "SndA" sends SendA.
                if (selectAssignMode.IsIntercancellingMode())
                {
                    m_selectAssignModeFunction.SendEnumValueToDisplays(selectAssignMode);
                }
                return;
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "Unknown Select-Assign scribble text '{0}'",
                m_selectAssignListenerControl.CurrentText);
        }
    }
}
