/*
 * Receives file operation requests that arrive as function input and forwards each one to the
 * settings file operations handler given at construction. Any other input type is only traced as
 * an error and otherwise ignored.
 */
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using FileAssignerArgs = PRIRORA.NetworkTypes.FileAssignerArgs;

// ReSharper disable AssignNullToNotNullAttribute
namespace PRIRORA.ControlRoomCore.Settings.Functions
{
    public class FileOperationInputAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(FileOperationInputAssignerFunction));

        private readonly SettingsFileOperationsHandler m_fileOperationsHandler;

        public FileOperationInputAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            SettingsFileOperationsHandler handler)
            :base(name, regularity, regular, index, DisplayAs.Hidden, null, InputValidity.Immutable, OutputValidity.Immutable, DisplayUnits.None, LedColourType.Off)  
        {
            // The handler is required because every matching input is forwarded to it without a
            // further null check.
            PriroraAssert.Assert(handler != null);
            m_fileOperationsHandler = handler;
        }


        protected internal override void Input(ValueEventArgs e)
        {
            if (e is FileAssignerArgs.Commands.FileOperationRequestValueEventArgs requestEvent)
            {
                m_fileOperationsHandler.HandleRequest(requestEvent.Request);
            }
            else
            {
                // An unexpected event type is dropped after logging, so no request reaches the
                // handler.
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Incorrect input type {e.GetType()}");
            }
        }
    }
}
