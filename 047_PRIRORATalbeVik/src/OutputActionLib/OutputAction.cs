/*
 * Base for output actions: it holds a non-null payload and lets an owner attach a DoFire callback.
 * Fire runs that callback only while Armed, disarms one-shot actions, and marks HasFired after
 * each armed fire. Sorting goes by the payload.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.TalbeVik.OutputActionLib
{
    public abstract class OutputAction : ActionBase<OutputActionEventArgs>
    {
        [NotNull]
        private readonly IOutputActionData m_data;

        protected OutputAction(int uid, [NotNull] IOutputActionData data, bool armed, bool oneShot) : base(uid, armed, oneShot)
        {
            // Rejecting null here lets Data and SortOn rely on a payload being present.
            m_data = data ?? throw new ArgumentNullException(nameof(data));
        }

        [NotNull]
        public IOutputActionData Data => m_data;

        public delegate void DoFireFn(int uid);

        public DoFireFn DoFire { get; set; }

        public void Fire()
        {
            if (!Armed)
            {
                return;
            }

            // A missing callback is skipped, but the action still disarms when one-shot and
            // records HasFired.
            DoFire?.Invoke(Uid);
            
            if (OneShot)
            {
                Armed = false;
            }

            HasFired = true;
        }

        public override string ToString()
        {
            return $"{base.ToString()} Armed:{Armed} OneShot:{OneShot} Fired:{HasFired} Data:{m_data}";
        }

        public sealed override IComparable SortOn => Data;
    }
}
