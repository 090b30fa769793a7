/*
 * Gives the UF1 control group, regular 1, either the test or the normal UF1 function group,
 * depending on InTestMode. The constructor sets the init flag and assigns once. Nothing in this
 * class subscribes to events or calls DoAssignment again.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// The Uf1 tile assignment class.
    /// </summary>
    public class Uf1TileAssignment : TileAssignment
    {
        /// <summary>
        /// Fully constructs this instance using the specified tile identifier.
        /// </summary>
        /// <param name="tileId">The tile identifier.</param>
        public Uf1TileAssignment(int tileId)
            : base(tileId)
        {
            m_fullyInitted = true;
            
            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            // This returns early only if DoAssignment runs before the constructor body has set the
            // flag.
            if (!m_fullyInitted)
            {
                return;
            }

            var tileControlGroupId = new ControlGroupId("UF1.Controls", AssignerRegularity.UF1Tile, 1);

            FunctionGroupId tileFunctionGroupId;

            if (InTestMode)
            {
                tileFunctionGroupId = new FunctionGroupId("UF1.TestFunctions", AssignerRegularity.UF1Tile, 1);
            }
            else
            {
                tileFunctionGroupId = new FunctionGroupId("UF1.Functions", AssignerRegularity.UF1Tile, 1);
            }

            s_trace.TraceEvent(TraceEventType.Information,"Applying UF1 FunctionGroup " + tileFunctionGroupId.Name + " to ControlGroup " + tileControlGroupId.Name);
            // Assigns by group identifiers, not by looked-up group objects, so no null check is
            // made here.
            Singleton<GroupManager>.Instance.Assign(tileControlGroupId, tileFunctionGroupId);
        }

        readonly bool m_fullyInitted;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1TileAssignment", SourceLevels.Information);
    }
}
