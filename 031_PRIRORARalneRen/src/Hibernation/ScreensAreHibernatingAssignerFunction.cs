/*
 * Drives a read-only LED that is on only while screen hibernation on timeout is enabled and the
 * hibernation state is Full. Two inputs feed it: the HibernateScreensOnTimeout value, through an
 * event control, and SetHibernation. Each recomputes the LED from both stored values.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Hibernation
{
    public class ScreensAreHibernatingAssignerFunction : ReadonlyLedAssignerFunction, IHibernates
    {
        public ScreensAreHibernatingAssignerFunction(string name, AssignerRegularity regularity, int regular, int index) : base(name, regularity, regular, index, LedValueEventArgs.Off)
        {
            var shouldHibernateCtrl = new EventAssignerControl("ScreensAreHibernating.ShouldHibernateCtrl", AssignerRegularity.PerConsole);
            shouldHibernateCtrl.DisplayChanged += ShouldScreensHibernateCtrl_DisplayChanged;
            Assigner.TheAssigner.AssignByName(shouldHibernateCtrl, "HibernateScreensOnTimeout", AssignerRegularity.PerConsole);
        }

        private void ShouldScreensHibernateCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(e is LedValueEventArgs shouldHibernateValue))
            {
                return;
            }

            // Any LED status other than Off counts as enabled.
            m_shouldScreensHibernate = !(shouldHibernateValue.LedStatus == LedStatus.Off);
            DoHibernateScreens();
        }

        /// <summary>
        /// As an explicit interface implementation, this is only reachable through an IHibernates
        /// reference.
        /// </summary>
        void IHibernates.SetHibernation(HibernationState hibernationState)
        {
            m_currentHibernationState = hibernationState;
            DoHibernateScreens();
        }

        /// <summary>
        /// Worked cases: enabled with Full sends On; enabled with Partial or Off sends Off;
        /// disabled sends Off whatever the state. The LED is resent on every call, even when it is
        /// unchanged.
        /// </summary>
        private void DoHibernateScreens()
        {
            if (m_shouldScreensHibernate)
            {
                var displayValue = m_currentHibernationState == HibernationState.Full
                    ? LedValueEventArgs.On
                    : LedValueEventArgs.Off;

                SendToDisplays(displayValue);
            }
            else
            {
                SendToDisplays(LedValueEventArgs.Off);
            }
        }

        private bool m_shouldScreensHibernate;
        private HibernationState m_currentHibernationState;
    }
}
