/*
 * Sends begin and end automated-action messages to the plugin around an adjustment of one audio
 * parameter assigner function. The controller is bound to one function at construction.
 * AdjustmentStarted and AdjustmentEnded, reached through the IProcessesFunctionAdjustment
 * interface, check that the adjusted function is that same one. If it is, and the function is
 * Automatable, they forward a begin or end message. Any other function is only traced as an error,
 * and nothing is sent.
 */
using System.Diagnostics;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin
{
    class PluginAutomatableActionController : IProcessesFunctionAdjustment
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginAutomatableActionController", SourceLevels.Warning);
        private readonly AudioParameterAssignerFunction m_audioParameterAssignerFunction;

        public PluginAutomatableActionController(AudioParameterAssignerFunction audioParameterAssignerFunction)
        {
            m_audioParameterAssignerFunction = audioParameterAssignerFunction;
        }

        void IProcessesFunctionAdjustment.AdjustmentStarted(AudioParameterAssignerFunction adjustedFunction)
        {
            // The != check compares against the function given to the constructor, so this
            // controller answers only for that one function.
            if (adjustedFunction != m_audioParameterAssignerFunction)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"AdjustmentStarted for {m_audioParameterAssignerFunction.Id} called with unexpected assigner function {adjustedFunction.Id}");
            }
            else
            {
                // If it's automatable tell the plugin we're starting an automation session
                if (m_audioParameterAssignerFunction.Automatable)
                {
                    // Automatable is read again in AdjustmentEnded, so the begin and end messages
                    // pair up only while that flag stays the same between the two calls.
                    m_audioParameterAssignerFunction.SendBeginAutomatedActionToPlugin();
                }
            }
        }

        void IProcessesFunctionAdjustment.AdjustmentEnded(AudioParameterAssignerFunction adjustedFunction)
        {
            if (adjustedFunction != m_audioParameterAssignerFunction)
            {
                s_trace.TraceEvent(TraceEventType.Error,
                    $"AdjustmentEnded for {m_audioParameterAssignerFunction.Id} called with unexpected assigner function {adjustedFunction.Id}");
            }
            else
            {
                // If it's automatable tell the plugin we've ended the automation session
                if (m_audioParameterAssignerFunction.Automatable)
                {
                    // Sent only for the bound function, mirroring the begin message sent in
                    // AdjustmentStarted.
                    m_audioParameterAssignerFunction.SendEndAutomatedActionToPlugin();
                }
            }
        }

    }
}
