using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.Common.PathLib
{
    /// <summary>
    /// Which unit (the hardware box, as a regularity and regular) each path lives on.
    /// </summary>
    public class PathToUnitMapper : Singleton<PathToUnitMapper>
    {
        private readonly Dictionary<RegularAndRegularity, RegularAndRegularity> m_unitForPath = new Dictionary<RegularAndRegularity, RegularAndRegularity>();

        /// <summary>
        /// Maps the path to the unit; a second registration for the same path replaces the first.
        /// </summary>
        public void RegisterUnitRegularityRegularForPathRegularityRegular(AssignerRegularity pathRegularity, int pathRegular, AssignerRegularity unitRegularity, int unitRegular)
        {
            lock (m_unitForPath)
            {
                m_unitForPath[new RegularAndRegularity(pathRegularity, pathRegular)] = new RegularAndRegularity(unitRegularity, unitRegular);
            }
        }
    }
}
