/*
 * Converts legend-or-value display calls into one event that fires only while the last prepare
 * marked the output valid. An invalid prepare raises the event with null args. Each valid value is
 * raised with the generator, value, last prepare and moved flag bundled together, so a subscriber
 * can build its own display string.
 */
using System;

using PRIRORA.DeviceManagement;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    public class LgxControlLegendOrValueDisplayer : IDisplaysLegendOrValue
    {
        /// <summary>
        /// Immutable bundle of the four inputs to DisplayValue, handed to DisplayIfValidChanged
        /// subscribers.
        /// </summary>
        public class DisplayInfoEventArgs : EventArgs
        {
            public DisplayInfoEventArgs(
                ValueDisplayStringGenerator valueDisplayStringGenerator,
                ValueEventArgs? valueEventArgs,
                PrepareEventArgs prepareEventArgs,
                bool recentlyMoved)
            {
                this.ValueDisplayStringGenerator = valueDisplayStringGenerator;
                this.ValueEventArgs = valueEventArgs;
                this.PrepareEventArgs = prepareEventArgs;
                this.RecentlyMoved = recentlyMoved;
            }

            public ValueDisplayStringGenerator ValueDisplayStringGenerator { get; }
            
            public ValueEventArgs? ValueEventArgs { get; }

            public PrepareEventArgs PrepareEventArgs { get; }

            public bool RecentlyMoved { get; }
        }

        public event EventHandler<DisplayInfoEventArgs>? DisplayIfValidChanged;

        void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs args)
        {
            // Records validity for later DisplayValue calls; it starts false, so values that
            // arrive before any valid prepare are dropped.
            this.m_outputValid = (args.OutputValid == OutputValidity.Valid);
            if (!this.m_outputValid)
            {
                this.DisplayIfValidChanged?.Invoke(this, null);
            }
        }

        void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            // While the output is invalid, values are dropped silently; subscribers learn of
            // invalidity only from the null event raised in DisplayPrepareData.
            if (this.m_outputValid)
            {
                this.DisplayIfValidChanged?.Invoke(this, new DisplayInfoEventArgs(
                        valueDisplayStringGenerator,
                        args,
                        lastPrepareArgs,
                        recentlyMoved
                    )
                );
            }
        }

        private bool m_outputValid;
    }
}
