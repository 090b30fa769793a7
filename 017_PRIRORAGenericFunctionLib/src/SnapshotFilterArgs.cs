/*
 * Immutable regularity and regular pair; when given to AddToCrossfadeCollection, it replaces the
 * function's own pair in the crossfade entry.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public class SnapshotFilterArgs {
        private AssignerRegularity m_regularity;
        private int m_regular;

        public AssignerRegularity Regularity { get { return m_regularity; } }
        public int Regular { get { return m_regular; } }

        public SnapshotFilterArgs(AssignerRegularity regularity, int regular) {
            m_regularity = regularity;
            m_regular = regular;
        }
    }
}
