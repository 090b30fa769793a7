using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Comp meter whose driver also serves as its range info, with a companion control for the
    /// backlight.
    /// </summary>
    public class AnalogueCompMeterControl : CompMeterAssignerControl
    {
        public AnalogueMeterBacklightControl BacklightControl { get; }

        public AnalogueCompMeterControl(string name, AssignerRegularity regularity, int regular, int index, AnalogueMeterDriver analogueMeterDriver) 
            : base(name, regularity, regular, index, analogueMeterDriver, analogueMeterDriver)
        {
            BacklightControl = new AnalogueMeterBacklightControl(name + ".Backlight", regularity, regular, index, analogueMeterDriver);
        }
    }


    public class AnalogueMeterBacklightControl : DisplayIfValidEventAssignerControl
    {
        private readonly AnalogueMeterDriver m_analogueMeterDriver;
        private bool m_backlightOn;
        private readonly List<ILedDimmer> m_ledDimmers = new List<ILedDimmer>();

        public AnalogueMeterBacklightControl(string name, AssignerRegularity regularity, int regular, int index, AnalogueMeterDriver analogueMeterDriver) : base(name, regularity, regular, index)
        {
            m_analogueMeterDriver = analogueMeterDriver;

            DisplayIfValidChanged += HandleBacklightLedStateDisplayChanged;
        }

        private void HandleBacklightLedStateDisplayChanged(object sender, ValueEventArgs e)
        {
            // Any LED state other than Off, including flashing, turns the backlight on; non-LED
            // values turn it off.
            m_backlightOn = e is LedValueEventArgs asLedValueEventArgs && (asLedValueEventArgs.LedStatus != LedStatus.Off);
            UpdateBacklightBrightness();
        }

        /// <summary>
        /// The dimmer is added under the lock because UpdateBacklightBrightness may iterate the
        /// list from a dimmer event on another thread.
        /// </summary>
        public void RegisterLedDimmer(ILedDimmer ledDimmer)
        {
            lock (m_ledDimmers)
            {
                m_ledDimmers.Add(ledDimmer);
            }

            ledDimmer.BrightnessFractionChanged += LedDimmerBrightnessFractionChanged;
        }

        private void LedDimmerBrightnessFractionChanged(object sender, System.EventArgs e)
        {
            UpdateBacklightBrightness();
        }

        private void UpdateBacklightBrightness()
        {
            double newFraction;

            if (m_backlightOn)
            {
                // Fractions multiply: dimmers at 0.5 and 0.8 give 0.4; with no dimmers the
                // backlight is at full 1.
                newFraction = 1;

                lock (m_ledDimmers)
                {
                    foreach (var ledDimmer in m_ledDimmers)
                    {
                        newFraction *= ledDimmer.BrightnessFraction;
                    }
                }
            }
            else
            {
                // Off always means 0, whatever the dimmers say.
                newFraction = 0;
            }

            m_analogueMeterDriver.MeterBrightnessFraction = newFraction;
        }
    }
}
