/*
 * Sets up a screen saver period setting in minutes: the base class receives a default of 20 and a
 * range from 5 to Int32.MaxValue, and a knob assigner, a file-backed memento storage and a
 * no-grouping object are attached to this instance.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions {
    public class ScreenSaverTimePeriodFunction : IntRealGenericFunction {
        public ScreenSaverTimePeriodFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
             FileStorageFileId fileId, FileStorageCategory category)
            : base(new RealValueEventArgs(DefaultScreenSaverTimeMinutes), MinScreenSaverTimeMinutes, MaxScreenSaverTimeMinutes, double.NaN, double.NaN) {
            // Each helper gets this instance, so they read and change this function's value.
            SetFunctions(new KnobGenericAssignerFunction(new FunctionId(name, regularity, regular, index), DisplayAs.Continuous, legends, this,
                       false, ScaleType.Linear, double.NaN, double.NaN, 1.0, DisplayUnits.Step, KnobGenericAssignerFunction.LinkBehaviour.ToContinuousChange), 
                       new MementoFileStorageGenericStorage(this, fileId, category), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Left empty, so a value change drives no hardware action here.
        /// </summary>
        protected override void UpdateHardware() {
        }

        private const int MinScreenSaverTimeMinutes = 5;
        /// <summary>
        /// Int32.MaxValue leaves the upper limit effectively open.
        /// </summary>
        private const int MaxScreenSaverTimeMinutes = Int32.MaxValue;
        private const int DefaultScreenSaverTimeMinutes = 20;
    }
}
