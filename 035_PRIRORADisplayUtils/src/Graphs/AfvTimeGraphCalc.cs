using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.Graphs
{
    public static class AfvTimeGraphCalcExtensions
    {
        /// <summary>
        /// Delay and fall are plotted at the bottom of the graph and all other parameters at the
        /// top.
        /// </summary>
        public static double ToYPosition(this AfvTimeGraphCalc.Parameter parameter)
        {
            switch (parameter)
            {
                case AfvTimeGraphCalc.Parameter.DelayTime:
                case AfvTimeGraphCalc.Parameter.FallTime:
                    return 0;
                default:
                    return 1;
            }
        }
    }

    /// <summary>
    /// Turns the envelope parameter values into cumulative x positions in the range 0 to 1 for a
    /// timing graph. It raises PlotDataChanged whenever a value or maximum changes.
    /// </summary>
    public class AfvTimeGraphCalc
    {
        /// <summary>
        /// This is the amount by which the time that is plotted gets scaled before it is used.
        /// It allows for smaller times to be shown more visibly on the graph.
        ///
        /// This scaling is a purely cosmetic change, which may not even remain as it is rather abstruse.
        /// The times themselves remain unscaled for user interface or plugin code.
        ///
        /// The particular choice of a 30% exponent is again just a somewhat arbitrary cosmetic one,
        /// that provides a certain similarity with what the legacy PRIRORA4000E plugin.
        /// </summary>
        private const double ScalingExponent = 0.30;

        private readonly object m_dataLock = new object();

        /// <summary>
        /// The enum order sets the left-to-right order of the segments on the graph.
        /// </summary>
        public static readonly IEnumerable<Parameter> AllParameters = Enum.GetValues(typeof(Parameter)).Cast<Parameter>();

        private readonly Dictionary<Parameter, double> m_paramXPositions = AllParameters.ToDictionary(p => p, p => 0.0);
        private readonly Dictionary<Parameter, double> m_paramValues = AllParameters.ToDictionary(p => p, p => 0.0);
        private readonly Dictionary<Parameter, double> m_paramValueMaxes = AllParameters.ToDictionary(p => p, p => 1.0);

        public enum Parameter
        {
            DelayTime = 0,
            RiseTime = 1,
            OnTime = 2,
            HoldTime = 3,
            FallTime = 4,
        }

        public void SetMax(Parameter parameter, double max)
        {
            // Negative maximums are ignored without any signal.
            if (max >= 0) {
                bool dataChanged = false;

                lock (m_dataLock) {
                    if (!m_paramValueMaxes[parameter].Equals(max))
                    {
                        m_paramValueMaxes[parameter] = max;
                        dataChanged = true;
                    }
                }

                // Update runs outside the lock, so the event is raised at most once per real
                // change.
                if (dataChanged)
                {
                    Update();
                }
            }
        }

        public void SetValue(Parameter parameter, double value)
        {
            // Negative values are ignored without any signal, and setting the same value again
            // does not trigger a redraw.
            if (value >= 0)
            {
                bool dataChanged = false;

                lock (m_dataLock)
                {
                    if (!m_paramValues[parameter].Equals(value))
                    {
                        m_paramValues[parameter] = value;
                        dataChanged = true;
                    }
                }

                if (dataChanged)
                {
                    Update();
                }
            }
        }

        public event EventHandler PlotDataChanged;
        
        private void Update()
        {
            lock (m_dataLock)
            {
                double totalParamXPositions = 0;

                foreach (Parameter param in AllParameters)
                {
                    double value = m_paramValues[param];
                    double maxValue = m_paramValueMaxes[param];
                    // Each segment width is (value/max)^0.3. For example, value 0.1 with max 1
                    // gives about 0.50. A zero maximum gives a zero-width segment, which avoids
                    // dividing by zero.
                    totalParamXPositions += maxValue.Equals(0) ? 0 : Math.Pow(value / maxValue, ScalingExponent);

                    // Dividing the running total by 5 keeps each position at or below 1 as long as
                    // no value exceeds its maximum.
                    m_paramXPositions[param] = totalParamXPositions / AllParameters.Count();
                }
            }

            PlotDataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This reads without the lock, so a read during Update may see partly updated positions.
        /// </summary>
        public double GetXPosition(Parameter parameter)
        {
            return m_paramXPositions[parameter];
        }
    }
}
