/*
 * Binds the tile's control group to either the test or the standard function group, chosen by
 * InTestMode, through the group manager. The constructor sets m_fullyInitted and then runs
 * DoAssignment itself. Any call arriving earlier, while the base constructor runs, finds the flag
 * false and does nothing.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.ControlSurfaceInfo;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.Tiles
{
    public class Prirora12TileAssignment : TileAssignment
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Prirora12TileAssignment", SourceLevels.Information);
        private readonly bool m_fullyInitted;

        public Prirora12TileAssignment(int tileId)
            : base(tileId)
        {
            m_fullyInitted = true;

            DoAssignment();
        }

        protected sealed override void DoAssignment()
        {
            if (m_fullyInitted)
            {
                ControlGroupId controlGroupId = new ControlGroupId(
                    "Prirora12.Controls",
                    Prirora12Tile.ClassAsgRegularity,
                    1,
                    0);

                FunctionGroupId functionGroupId;
                // Both group ids use regular 1 and index 0 whatever the tile id, so only the
                // function group name differs between the two modes.
                if (InTestMode)
                {
                    functionGroupId = new FunctionGroupId(
                        "Prirora12.TestFunctions",
                        Prirora12Tile.ClassAsgRegularity,
                        1,
                        0);
                }
                else
                {
                    functionGroupId = new FunctionGroupId(
                        "Prirora12.StandardFunctions",
                        Prirora12Tile.ClassAsgRegularity,
                        1,
                        0);
                }

                s_trace.TraceEvent(TraceEventType.Information, "Applying Prirora12 FunctionGroup " + functionGroupId.Name + " to ControlGroup " + controlGroupId.Name);
                Singleton<GroupManager>.Instance.Assign(controlGroupId, functionGroupId);
            }
        }
    }
}
