/*
 * Queues control-to-function assignments from any caller and applies them on one background
 * thread. MakeGroupingAssignment stores the latest request for each control in a dictionary under
 * a lock and then signals an auto-reset event. The worker wakes, swaps the whole dictionary out
 * for null under the same lock, and calls the assigner for each entry outside the lock. Requests
 * made before the worker wakes are applied together in one batch, and a later request for the same
 * control replaces an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
namespace AssignerGroups
{
    internal sealed class GroupContentAssigner : IDisposable
    {
        /// <summary>
        /// Created lazily and set back to null each time the worker takes it, so null means nothing
        /// is pending.
        /// </summary>
        private Dictionary<ControlId, MakeAssignmentData> m_pendingAssignments;
        /// <summary>
        /// Auto-reset: several Sets before the worker waits collapse into one wake-up, which is
        /// enough because the worker drains the whole dictionary at once.
        /// </summary>
        private readonly AutoResetEvent m_waitForAssignment = new AutoResetEvent(false);
        private readonly object m_makeAssignmentLock = new object();

        public GroupContentAssigner()
        {
            // As a background thread it does not keep the process alive on exit.
            Thread assignmentThread = new Thread(MakeAssignmentsForGroupingThread)
                { IsBackground = true, Name = "Grouping Make Assignment", Priority = ThreadPriority.Normal };
            ThreadManager.Add(assignmentThread);
            assignmentThread.Start();
        }

        /// <summary>
        /// Returns at once without waiting for the assignment to be made.
        /// </summary>
        public void MakeGroupingAssignment(ControlId controlId, FunctionId functionId)
        {
            MakeAssignmentData newValue = new MakeAssignmentData(controlId, functionId);
            lock (m_makeAssignmentLock)
            {
                // Don't want to create an assignment of two different FunctionGroups to the same Control
                if (m_pendingAssignments == null || !m_pendingAssignments.ContainsKey(controlId))
                {
                    if (m_pendingAssignments == null)
                        m_pendingAssignments = new Dictionary<ControlId, MakeAssignmentData>();
                    m_pendingAssignments.Add(controlId, newValue);
                }
                else
                {
                    // Last request wins: (C1, F1) followed by (C1, F2) before the worker runs
                    // leaves only (C1, F2).
                    m_pendingAssignments[controlId] = newValue;
                }
            }
            // Set only after the entry is stored, so the wake-up it causes finds the entry in the
            // dictionary.
            m_waitForAssignment.Set();
        }

        private void MakeAssignmentsForGroupingThread()
        {
            ThreadManager.Add();
            // The shutdown flag is checked once per wake-up, after the previous batch has been
            // applied.
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                m_waitForAssignment.WaitOne();
                Dictionary<ControlId, MakeAssignmentData> pendingAssignments;
                lock (m_makeAssignmentLock)
                {
                    // Swapping the reference holds the lock only briefly; new requests go into a
                    // fresh dictionary while this batch is applied.
                    pendingAssignments = m_pendingAssignments;
                    m_pendingAssignments = null;
                }

                // Previously we were over-guarding and could possibly skip a needed assignment. We don't ever
                // call this method within the m_makeAssignmentLock, so it is OK to not protect the check for
                // no assignments pending.
                if (pendingAssignments != null)
                {
                    foreach (var assignmentKvp in pendingAssignments)
                    {
                        // Each entry has its own try, so one failed assignment does not stop the
                        // rest of the batch unless the process is set to terminate on unhandled
                        // exceptions.
                        try
                        {
                            ControlId controlId = assignmentKvp.Value.ControlId;
                            FunctionId functionId = assignmentKvp.Value.FunctionId;
                            // Currently don't check DisconnectFromControls, as in that case we never
                            // call MakeGroupingAssignment.
                            Assigner.TheAssigner.AssignById(controlId, functionId);
                        }
                        catch (Exception e)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Assignment failed with {0}", e);
                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose()
        {
            m_waitForAssignment?.Dispose();
        }

        /// <summary>
        /// Immutable pair carried from the calling thread to the worker thread.
        /// </summary>
        class MakeAssignmentData
        {
            public MakeAssignmentData(ControlId controlId, FunctionId functionId)
            {
                ControlId = controlId;
                FunctionId = functionId;
            }

            public ControlId ControlId { get; }
            public FunctionId FunctionId { get; }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupContentAssigner");
    }
}
