using System;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// Something that reports a linear gain factor, e.g. a fader's post-fader gain.
    /// </summary>
    public interface IGainReporter
    {
        double Gain { get; }

        event EventHandler GainChanged;
    }

    /// <summary>
    /// A gain that is set by its owner and reported to others; it starts at 0 and reports a change
    /// only when the value changes.
    /// </summary>
    public class GainHolder : IGainReporter
    {
        private double m_gain;

        public double Gain => m_gain;

        public event EventHandler GainChanged;

        public void SetGain(double gain)
        {
            if (gain.Equals(m_gain))
            {
                return;
            }

            m_gain = gain;
            GainChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
