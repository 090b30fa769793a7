/*
 * Base class for actions triggered by incoming input. A subclass decides through ShouldFire
 * whether the input matches its stored data; Fire does not consult ShouldFire itself. Fire runs
 * the handler only while the action is armed, disarms one-shot actions, and marks the action as
 * fired. Sorting and ToString both use the stored data.
 */
using System;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public abstract class InputAction : ActionBase<InputActionEventArgs>
    {
        private readonly IInputActionData m_data;
        private readonly FireHandler m_fireHandler;

        public delegate void FireHandler(object o, InputDataEventArgs e);

        public abstract bool ShouldFire(IInputActionData inputData);

        protected internal InputAction(int uid, IInputActionData data, FireHandler fireHandler, bool armed, bool oneShot) : base(uid, armed, oneShot)
        {
            // Data is required because sorting, ToString and the subclass matching all use it. The
            // handler may be null.
            m_data = data ?? throw new ArgumentNullException(nameof(data));
            m_fireHandler = fireHandler;
        }

        public IInputActionData Data => m_data;

        public void Fire(InputDataEventArgs input)
        {
            if (!Armed)
            {
                // not enabled therefore we do not do anything
                return;
            }

            // The handler runs before a one-shot action is disarmed, so it fires exactly once.
            // HasFired is set even when no handler was given.
            m_fireHandler?.Invoke(this, input);
            if (OneShot)
            {
                Armed = false;
            }

            HasFired = true;
        }

        public override string ToString()
        {
            return base.ToString() + " Armed:" + Armed + " OneShot:" + OneShot + " Fired:" + HasFired + " Data:" + m_data;
        }

        public sealed override IComparable SortOn => Data;

        public FireHandler GetFireHandler()
        {
            return m_fireHandler;
        }
    }
}
