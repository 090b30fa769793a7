/*
 * Base for actions that carry a fixed id, an armed flag, a one-shot flag and a fired flag, plus a
 * sort key that each subclass supplies. The generic form adds a settings object. Subclasses mark
 * an action as fired through the protected HasFired setter, and re-arming the action or changing
 * OneShot clears that mark.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public abstract class ActionBase
    {
        readonly int m_uid;
        bool m_armed;
        bool m_oneShot;
        bool m_hasFired;

        public abstract IComparable SortOn { get; }

        internal ActionBase(int uid, bool armed, bool oneShot)
        {
            m_uid = uid;
            m_armed = armed;
            m_oneShot = oneShot;
        }

        public int Uid => m_uid;

        public bool Armed
        {
            get { return m_armed; }
            set
            {
                if (m_armed != value)
                {
                    m_armed = value;
                    // Only a change from disarmed to armed clears HasFired; disarming leaves it as
                    // it was.
                    if (m_armed)
                    {
                        m_hasFired = false;
                    }
                }
            }
        }

        public bool OneShot
        {
            get { return m_oneShot; }
            set
            {
                if (m_oneShot != value)
                {
                    m_oneShot = value;
                    // Any change of OneShot, in either direction, clears HasFired.
                    m_hasFired = false;
                }
            }
        }

        public bool HasFired
        {
            get { return m_hasFired; }
            protected set { m_hasFired = value; }
        }
    }

    public abstract class ActionBase<TSettings> : ActionBase
    {
        public abstract TSettings Settings { get; }

        protected ActionBase(int uid, bool armed, bool oneShot) : base(uid, armed, oneShot) {}
    }
}
