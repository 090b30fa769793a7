/*
 * Turns a set request on the DumpInfoToLogFile integer property into a report dump. The request
 * runs the info actions of the ExportReport singleton and waits one second. It then sets the
 * property to the requested value with notification, so the view sees the request echoed back.
 */
using System.Diagnostics;
using System.Threading;
using PRIRORA.Diagnostics;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class ExportReportViewModel : LgxViewModel.LgxViewModel
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("ExportReportViewModel", SourceLevels.Information);

        private readonly LgxProperty<int> m_dumpInfoToLogfile;

        public ExportReportViewModel()
        {
            AddProperty(m_dumpInfoToLogfile = new LgxProperty<int>(), "DumpInfoToLogFile");
            m_dumpInfoToLogfile.RequestSetDelegate = RequestSetDelegate;
        }

        private void RequestSetDelegate(int newValue)
        {
            s_trace.TraceEvent(
                TraceEventType.Information,
                0,
                $"{nameof(RequestSetDelegate)}: Got value {newValue}");

            Singleton<ExportReport>.Instance.CallInfoActions();
            // Blocks the calling thread for one second before the value is echoed back.
            Thread.Sleep(1000);
            
            m_dumpInfoToLogfile.SetValue(newValue, true);
            
        }
    }
}
