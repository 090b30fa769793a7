/*
 * Tracks an LED state per DAW channel of one port, together with when that state last changed. The
 * constructor creates one EventAssignerControl per channel regular. Each LED value a control
 * displays is stored with the current tick count under m_lock and then reported through
 * LedStatusChanged. Readers can query the state, or ask whether it changed within a given number
 * of milliseconds.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class PerChanDawFunctionLedStates
    //======================================
    {
        #region Fields

        private readonly int m_portRegular;
        private readonly object m_lock = new object();
        /// <summary>
        /// Filled only by CtrlOnDisplayChanged, so a regular has no entry until its first LED value
        /// arrives.
        /// </summary>
        private readonly Dictionary<int, LedStateAndUpdateTicks> m_states = new Dictionary<int, LedStateAndUpdateTicks>();

        public event EventHandler<LedStatusAndRegularEventArgs> LedStatusChanged;

        #endregion Fields

        #region Constructors

        public PerChanDawFunctionLedStates(int portRegular, string controlName)
        {
            m_portRegular = portRegular;
            CreateControls(controlName);
        }
        #endregion

        #region External Methods

        public LedStatus GetChannelLedStatus(int regular)
        {
            return GetStateAndLastUpdateTicks(regular).LedState;
        }

        public LedStateAndUpdateTicks GetStateAndLastUpdateTicks(int regular)
        {
            lock (m_lock)
            {
                LedStateAndUpdateTicks state;
                if (m_states.TryGetValue(regular, out state))
                {
                    return state;
                }
                // An unknown regular, or one with no LED value yet, asserts and yields a default
                // entry with ticks 0.
                PriroraAssert.Assert(false, "Bad LED regular");
                return new LedStateAndUpdateTicks();
            }
        }

        public bool LedStatusWasRecentlyUpdated(int regular, int millisecondsAgo)
        {
            var current = GetStateAndLastUpdateTicks(regular);
            // The tick difference is kept as a ulong; a state never updated (ticks 0) gives a huge
            // difference that is never recent. For example, 1500 now against 1000 stored gives
            // 500, recent for millisecondsAgo 500.
            var diff = EnvironmentEx.TickCount64 - current.LastUpdateTicks;
            // A negative millisecondsAgo casts to a very large ulong, so any entry then counts as
            // recent.
            return (diff <= (ulong)millisecondsAgo);
        }
        #endregion External Methods

        #region Control Creation and Handling

        private void CreateControls(string controlName)
        {
            var chanRegulars = RegularityUtils.GetPerDawChanRegularsForDawControlMidiPort(m_portRegular);
            foreach (var chanReg in chanRegulars)
            {
                var ctrl = new EventAssignerControl(new ControlId(controlName, AssignerRegularity.ControlRoom, chanReg));
                ctrl.DisplayChanged += CtrlOnDisplayChanged;
            }
        }

        private void CtrlOnDisplayChanged(object sender, EventArgs e)
        {
            var ctrl = sender as EventAssignerControl;
            if (ctrl != null)
            {
                var ledEvent = e as LedValueEventArgs;
                if (ledEvent != null)
                {
                    lock (m_lock)
                    {
                        // State and time are stored together under the lock, so readers never see
                        // a new state with an old tick count.
                        m_states[ctrl.Regular] = new LedStateAndUpdateTicks
                        {
                            LedState = ledEvent.LedStatus,
                            LastUpdateTicks = EnvironmentEx.TickCount64
                        };
                    }

                    // Raised outside the lock, so subscriber code does not run while the lock is
                    // held; values other than LED values are filtered out above.
                    LedStatusChanged?.Invoke(this, new LedStatusAndRegularEventArgs(ledEvent.LedStatus, ctrl.Regular));
                }
            }
        }
        #endregion Control Creation and Handling
    }
}
