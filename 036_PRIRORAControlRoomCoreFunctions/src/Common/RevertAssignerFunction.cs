/*
 * Trigger switch that resets a registered set of functions when pressed. Local generic functions
 * are registered directly and reset by calling Reset. Remote functions are reached through a
 * send-only control assigned to each function id, which is sent a ResetValueEventArgs. Both lists
 * are guarded by one lock and copied before the reset runs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    internal class RevertAssignerFunction : TriggerSwitchAssignerFunction, IRegistersLocalOrRemoteFunctions
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RevertAssignerFunction", SourceLevels.Information);

        private static readonly string[] s_legends = new string[] { "Revert" };

        private readonly List<GenericFunction> m_functionsToReset = new List<GenericFunction>();
        private readonly List<SendOnlyAssignerControl> m_controlsToResetRemoteFunctions = new List<SendOnlyAssignerControl>();

        /// <summary>
        /// Counter that gives each send-only control a distinct name: with Id.Name "R" the controls
        /// are R0, R1, and so on.
        /// </summary>
        private int m_controlNumber;

        private readonly object m_dataLock = new object();

        public RevertAssignerFunction(string name, AssignerRegularity regularity, int regular, int index) : base(new FunctionId(name, regularity, regular, index), LedStatus.On, LedStatus.Dim, default(LedStatus?))
        {
            AddLegends(s_legends);
        }

        public void RegisterFunction(GenericFunction genericFunction)
        {
            lock (m_dataLock)
            {
                m_functionsToReset.Add(genericFunction);
            }
        }

        public void RegisterFunctionById(FunctionId functionId)
        {
            SendOnlyAssignerControl remoteFunctionReset;

            lock (m_dataLock)
            {
                // Naming and adding happen under the lock, so concurrent registrations get
                // distinct counter values.
                remoteFunctionReset =
                    new SendOnlyAssignerControl(Id.Name + m_controlNumber++.ToString(), Id.Regularity, Id.Regular, Id.Index);

                m_controlsToResetRemoteFunctions.Add(remoteFunctionReset);
            }

            // The assignment runs after the lock is released.
            Assigner.TheAssigner.AssignById(remoteFunctionReset, functionId);
        }

        protected override void TriggerInput()
        {
            s_trace.TraceEvent(TraceEventType.Information, "Resetting functions for {0}", Id);

            GenericFunction[] genericFunctionsToReset;

            SendOnlyAssignerControl[] remoteFunctionsToReset;

            // Snapshots taken under the lock let the resets run unlocked; a registration arriving
            // meanwhile does not affect this pass.
            lock (m_dataLock)
            {
                genericFunctionsToReset = m_functionsToReset.ToArray();
                remoteFunctionsToReset = m_controlsToResetRemoteFunctions.ToArray();
            }

            foreach (var genericFunction in genericFunctionsToReset)
            {
                genericFunction.Reset();
            }

            // One reset message object is sent to every remote control.
            var resetValueToSend = new ResetValueEventArgs();

            foreach (var remoteFunction in remoteFunctionsToReset)
            {
                remoteFunction.Send(resetValueToSend);
            }
        }
    }
}
