/*
 * Applies the group assignment for a Prirora12 tile, giving its control group the test function
 * group in test mode and the blank function group otherwise.
 */
using System.Diagnostics;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DravaTra
{
    public class Prirora12TileAssignment : TileAssignment
    {
        private static readonly SeverityTraceSource s_trace 
            = new SeverityTraceSource("Prirora12TileAssignment", SourceLevels.Information);

        /// <summary>
        /// Stays false until the constructor body runs, so any DoAssignment call made before that,
        /// such as from the base constructor, does nothing.
        /// </summary>
        private readonly bool m_fullyInitted = false;

        public Prirora12TileAssignment(int tileId) : base(tileId)
        {
            m_fullyInitted = true;

            // Apply the selected assignment.
            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            if (m_fullyInitted)
            {
                // Both group ids use regular 1 of MixConnectControl.
                var controlGroupId = new ControlGroupId("Prirora12.Controls", AssignerRegularity.MixConnectControl, 1);
                var functionGroupId = (InTestMode) ? new FunctionGroupId("Prirora12.TestFunctions", 
                                                                         AssignerRegularity.MixConnectControl, 1) 
                                                   : FunctionGroup.BlankFunctionGroupId;

                s_trace.TraceEvent(TraceEventType.Information, 
                                   "Applying Prirora12 FunctionGroup " + functionGroupId.Name + " to ControlGroup " + controlGroupId.Name);
                Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);
            }
        }
    }
}
