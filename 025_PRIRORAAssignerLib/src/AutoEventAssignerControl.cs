/*
 * Creates event controls that, under automatic regularity, replace an empty name and draw a fresh
 * regular number from a shared counter.
 */
using System;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib
{
    public class AutoEventAssignerControl : EventAssignerControl
    {
        static int s_numAutos;
        const String AutoName = "Automatic";
        /// <summary>
        /// For PerAutomatic the passed regular is ignored: the first control gets 1, the next 2,
        /// and Interlocked keeps the numbers distinct across threads.
        /// </summary>
        public AutoEventAssignerControl(
            string name = AutoName,
            AssignerRegularity regularity = AssignerRegularity.PerAutomatic,
            int regular = 0,
            int index = 0)
            : base(regularity == AssignerRegularity.PerAutomatic && string.IsNullOrEmpty(name) ? AutoName : name,
            regularity,
                regularity == AssignerRegularity.PerAutomatic ? Interlocked.Increment(ref s_numAutos) : regular,
            index) { }
    }
}
