namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Blocks slave moves while the master is below a level; it starts inactive with level 0.
    /// </summary>
    public class MasterLevelGroupLockout
    {
        private bool m_lockoutActive;
        private double m_lockoutLevel;

        public MasterLevelGroupLockout()
        {
            m_lockoutLevel = 0;
            m_lockoutActive = false;
        }

        /// <summary>
        /// Set active state (or not) - so can bring in
        /// </summary>
        /// <param name="lockoutActive"></param>
        public void SetMasterLockoutActive(bool lockoutActive) { m_lockoutActive = lockoutActive; }

        public void SetMasterLockoutLevel(double minMasterLevel) { m_lockoutLevel = minMasterLevel; }

        /// <summary>
        /// See whether lockout blocks slave movements (i.e. are enabled and outside of range)
        /// </summary>
        /// <param name="masterDisplayValue"></param>
        /// <returns></returns>
        public bool MasterLevelBlocksSlaveMoves(double masterDisplayValue) { return m_lockoutActive && masterDisplayValue < m_lockoutLevel; }
    }
}
