/*
 * Field declarations for the partial Uf1TileGroups builder: int-keyed maps of function groups and
 * function IDs, the UF1 tile regular, a fixed-size array of string functions, and a trace source.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Utils;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public partial class Uf1TileGroups : GroupBuilder
    {
        /// <summary>
        /// Holds a function group under an int key, empty at construction.
        /// </summary>
        readonly Dictionary<int, FunctionGroup> m_portPrimaryTransportFunctionGroups = new Dictionary<int, FunctionGroup>();

        readonly Dictionary<int, NetworkFunctionId> m_layerOptionIsNoneFunctionIds =
            new Dictionary<int, NetworkFunctionId>();

        readonly Dictionary<int, NetworkFunctionId> m_layerOptionIsCubaseMcuFunctionIds =
            new Dictionary<int, NetworkFunctionId>();

        /// <summary>
        /// Lowest PerUf1Tile regular, computed once when the type initialises.
        /// </summary>
        public static readonly int Uf1TileRegular = AssignerRegularityHelper.Min( AssignerRegularity.PerUf1Tile );
        /// <summary>
        /// Length is the PerNoNotificationIn8Layers maximum; entries stay null until assigned.
        /// </summary>
        readonly ReadonlyStringAssignerFunction[] m_proToolsModeStringFunctions = new ReadonlyStringAssignerFunction[AssignerRegularityHelper.Max( AssignerRegularity.PerNoNotificationIn8Layers )];

        /// <summary>
        /// Information level is the minimum severity passed through.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Uf1TileGroups", SourceLevels.Information);

        public Uf1TileGroups()
        {
        }
    }
}
