/*
 * Wraps an integer setting in a knob-style assigner function with memento file storage, and
 * forwards each value applied to hardware to a callback supplied by the caller.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Updates an int keyboard config
    /// </summary>
    internal class IntConfigGenericFunction : IntRealGenericFunction
    {
        public const int NoSelectedEntry = -1;
        /// <summary>
        /// Must be non-null, because UpdateHardware calls it unconditionally each time.
        /// </summary>
        private readonly Action<int> UpdateConfiguration;

        /// <summary>
        /// minValue and maxValue bound the value; fileId selects the memento file that holds it.
        /// </summary>
        public IntConfigGenericFunction(string name, AssignerRegularity regularity, int regular, int index,
                                        string[] legends, int initialValue, int minValue, int maxValue, FileStorageFileId fileId, Action<int> callback)
            : base(new RealValueEventArgs(initialValue), minValue, maxValue, double.NaN, double.NaN)
        {
            UpdateConfiguration = callback;
            SetFunctions
            (
                new KnobGenericAssignerFunction
                (
                    new FunctionId(name, regularity, regular, index), DisplayAs.EncoderBar, legends, this
                ),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this)
            );
        }

        protected override void UpdateHardware()
        {
            // Passes the current value as an int, so the callback receives integers rather than
            // the real value.
            UpdateConfiguration(CurrentIntValue);
        }
    }
}
