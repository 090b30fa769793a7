/*
 * Frequency stores a double that is clamped at zero on every assignment, including through the
 * value constructor. FrequencyList wraps a replaceable list of them that starts empty.
 */
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    public class Frequency
    {
        public Frequency()
        {}

        public Frequency(double value)
        {
            Value = value;
        }

        private double m_value;
        public double Value
        {
            get { return m_value; }
            set
            {
                // -5 is stored as 0. NaN passes through unchanged, because comparing it with 0 is
                // false.
                if (value < 0)
                {
                    value = 0;
                }

                m_value = value;
            }
        }
    }

    public class FrequencyList
    {
        public List<Frequency> List { get; set; }

        public FrequencyList()
        {
            List = new List<Frequency>();
        }
    }
}
