using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// A set of functions that, when one of its functions is to be "released", first cancells any which were most recently latched and
    /// expected to be released.
    /// </summary>
    public class MomentaryIntercancelSet
    {

        /// <summary>
        /// Duplicates are not checked, so a function registered twice is cancelled twice; that is
        /// harmless because cancelling only clears a field.
        /// </summary>
        readonly List<LatchToMomentarySwitch.ICancelsPendingMomentary> m_momentaryIntercancellingFunctions = new List<LatchToMomentarySwitch.ICancelsPendingMomentary>();
        /// <summary>
        /// Constructor
        /// </summary>
        public MomentaryIntercancelSet() { }

        /// <summary>
        /// Any latched-to-momentary switches that have not already been pressed will be cancelled from now until registered as just 
        /// pressed once more.
        /// </summary>
        public void CancelPendingMomentaryReleases()
        {
            // The caller is also a member of the set, so it cancels its own pending state too; its
            // Up handling clears m_startTicks afterwards anyway.
            foreach (var function in m_momentaryIntercancellingFunctions)
            {
                function.CancelPendingMomentaryAction();
            }
        }

        /// <summary>
        /// Adds a function to the set
        /// </summary>
        /// <param name="momentaryIntercancellingFunction">The function to add</param>
        public void RegisterFunction(LatchToMomentarySwitch.ICancelsPendingMomentary momentaryIntercancellingFunction)
        {
            m_momentaryIntercancellingFunctions.Add(momentaryIntercancellingFunction);
        }
    }
}
