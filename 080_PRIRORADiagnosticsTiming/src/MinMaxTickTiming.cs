namespace PRIRORA.Diagnostics.Timing
{
    /// <summary>
    /// Minimum, average and maximum of a series of tick intervals (in ms), as a connection keeps
    /// for the gaps between the packets it receives.
    /// </summary>
    public class MinMaxTickTiming
    {
        private ulong m_min = ulong.MaxValue;
        private ulong m_max;
        private ulong m_tot;
        private ulong m_count;

        public void SetMinMax(ulong value)
        {
            if (value < m_min)
            {
                m_min = value;
            }
            if (value > m_max)
            {
                m_max = value;
            }

            m_tot += value;
            ++m_count;
        }

        public override string ToString()
        {
            if (m_count == 0)
            {
                return "No intervals recorded.";
            }
            return $"Min:{m_min}ms Ave:{m_tot / m_count}ms Max:{m_max}ms Count:{m_count}";
        }
    }
}
