/*
 * Follows the surface hibernation state and pushes each new state to every registered IHibernates.
 * The constructor assigns an event control to the input manager's state function, on the console
 * control system for the control-room family and on Core otherwise. Each display change records
 * the state, copies the registration list under a lock and calls SetHibernation on each copy entry
 * outside the lock.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;


namespace PRIRORA.RalneRen.Hibernation
{
    public class HibernationApplicator
    {
        public HibernationApplicator()
        {
            var location = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.ConsoleControlSystem : AssignerFunctionLocation.Core;
            var hibernationStateCtrl = new EventAssignerControl("HibernationStateCtrl", AssignerRegularity.PerConsole);
            hibernationStateCtrl.DisplayChanged += HibernationStateCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignByName(hibernationStateCtrl, "InputManager.HibernationState.State", AssignerRegularity.PerConsole, 0, 0, location);

            s_trace.TraceEvent(TraceEventType.Information, 0, "Created HibernationApplicator");
        }

        public void RegisterHibernator(IHibernates hibernator)
        {
            lock (m_hibernatorsLock)
            {
                // Duplicates are not checked, so a hibernator registered twice is called twice per
                // change. Registering does not apply the current state.
                m_allHibernators.Add(hibernator); 
            }
        }

        private void HibernationStateCtrlOnDisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            // Values of any other type are logged and dropped, leaving the previous state in
            // place.
            if (!(valueEventArgs is EnumValueEventArgs<HibernationState> hibernationStateEventArgs))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Invalid hibernation state args");
                return;
            }

            m_currentHibernationState = hibernationStateEventArgs.EnumValue;

            IHibernates[] allHibernatorCopy;
            lock (m_hibernatorsLock)
            {
                // Copying under the lock lets registrations proceed while hibernators are being
                // called, without altering the array being iterated.
                allHibernatorCopy = m_allHibernators.ToArray();
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Applying hibernation state {0}", m_currentHibernationState);
            foreach (var hibernator in allHibernatorCopy)
            {
                ApplyCurrentHibernationState(hibernator);
            }
        }

        /// <summary>
        /// This is public so a caller can bring a newly registered hibernator up to the last
        /// received state.
        /// </summary>
        public void ApplyCurrentHibernationState(IHibernates hibernator)
        {
            hibernator.SetHibernation(m_currentHibernationState); 
        }

        /// <summary>
        /// This holds the enum's default until the first valid display change arrives.
        /// </summary>
        private HibernationState m_currentHibernationState;

        private readonly List<IHibernates> m_allHibernators = new List<IHibernates>();

        private readonly object m_hibernatorsLock = new object();

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HibernationApplicator");
    }
}
