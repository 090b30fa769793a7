/*
 * Base class for real-valued snapshot storage whose subclasses supply ScaleValue. RelativeUpdate
 * uses it to rebase edit deltas on the snapshot value, and crossfades use it to interpolate
 * glides. AddToCrossfadeCollection records clamped glide endpoints in m_glideData and registers a
 * percentage fade. FirePercentage then plays interpolated values until the ratio reaches 1, when
 * it plays the unclamped end value and drops the glide data. Values are cast to RealValueEventArgs
 * and the function to RealGenericFunction.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public abstract class ScalableRealSnapshotStorageGenericStorage : SnapshotStorageGenericStorage, IScalesRealFunctionValues {
        protected class GlideData {
            public double GlideInitialScaledValue { get; set; }
            public double GlideFinalScaledValue { get; set; }
            public double GlideEndValue { get; set; }
        }

        /// <summary>
        /// Null when no glide is pending. FirePercentage copies it to a local before use and sets
        /// it to null once the glide ends.
        /// </summary>
        private GlideData m_glideData;

        protected ScalableRealSnapshotStorageGenericStorage(RealGenericFunction genericFunction, AutoSection autoSection, bool? dynamicallyAutomateValue = null)
            : base(genericFunction, autoSection, dynamicallyAutomateValue) {
        }


        /// <summary>
        /// In OffsetRealSnapshotStorageGenericStorage this is linear: (newStartValue ??
        /// originalStartValue) + (originalEndValue - originalStartValue) * scaleFraction.
        /// </summary>
        public abstract double ScaleValue(double originalStartValue, double originalEndValue, double scaleFraction = 1, double? newStartValue = null);


        /// <summary>
        /// The snapshot base is the current memento's value, or InitValue when there is none. With
        /// the offset scaling, snapshot 10, current 14 and an existing edit of 3 give a new edit of
        /// 3 + (14 - 10) = 7. With no edit memento and init 0, a new memento of 4 is added to the
        /// snapshot and kept as m_editMemento.
        /// </summary>
        protected override void RelativeUpdate(ISnapshot snapShot) {
            ValueEventArgs currentValue = GetUngroupedValueToUse();
            double initValue = (this.GenericFunction.InitValue as RealValueEventArgs).RealValue;
            double mementoValue = m_currentMemento == null ? initValue : (m_currentMemento.Value as RealValueEventArgs).RealValue;
            double currentRealValue = (currentValue as RealValueEventArgs).RealValue;
            if (m_editMemento != null) {
                // Update the modify delta so that it is relative to the snapshot
                // We are scaling it the value be causing it to be relative to currentMemoryValue ie:snapShot
                double delta = this.ScaleValue(mementoValue, currentRealValue, 1, (m_editMemento.Value as RealValueEventArgs).RealValue);
                m_editMemento.Value = new RealValueEventArgs(delta);
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) {
                    DebugMe($"ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Current is [{currentValue}] Snap is [{mementoValue}] Modify is [{m_editMemento.Value}]");
                }
            } else {
                // Otherwise, we need to receate the networkFunction, based on our new value being passed in
                // We are scaling it the between the last snapshot and the init value
                double updatedValue = this.ScaleValue(mementoValue, currentRealValue, 1, initValue);
                snapShot.Add(m_editMemento = new SnapshotGenericStorageMemento(this, new RealValueEventArgs(updatedValue)));
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) {
                    DebugMe($"ScalableRealSnapshotStorageGenericStorage: RelativeUpdate: Adding: Current is [{currentValue}] Snap is [{mementoValue}] Modify is [{m_editMemento.Value}]");
                }
            }
        }


        public override void FirePercentage(double percentage) {
            var glideTimePercentRatio = percentage;
            if (m_somethingToFire) {
                var glideData = m_glideData;
                if (null != glideData) {
                    //0 means start
                    //1 means end
                    //0.5 means in the middle
                    if (glideTimePercentRatio >= 1) {
                        PlayoutValue(new RealValueEventArgs(glideData.GlideEndValue), FunctionNewValueOrigin.SnapshotRecall);
                        m_glideData = null;
                    } else {
                        // For example, with a range of 0..100, a current value of 120 and a
                        // snapshot value of 40, the glide runs from 100 to 40. With the offset
                        // scaling, ratio 0.5 plays 100 + (40 - 100) * 0.5 = 70.
                        PlayoutValue(new RealValueEventArgs(this.ScaleValue(glideData.GlideInitialScaledValue, glideData.GlideFinalScaledValue, glideTimePercentRatio)), FunctionNewValueOrigin.SnapshotRecall);
                    }
                }
            }
        }


        protected override void AddToCrossfadeCollection(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs) {
            var realFunc = this.GenericFunction as RealGenericFunction;
            // The glide starts at the current value and heads to the snapshot value, or to
            // InitValue when there is no memento.
            double finalValue = ((RealValueEventArgs)GetUngroupedValueToUse()).RealValue;
            double initialValue = (m_currentMemento != null) ? ((RealValueEventArgs)m_currentMemento.Value).RealValue : ((RealValueEventArgs)GenericFunction.InitValue).RealValue;
            GetGlideInitialAndFinalValues(finalValue, initialValue, out double glideInitialValue, out double glideFinalValue);
            m_glideData = new GlideData() {
                GlideInitialScaledValue = glideInitialValue,
                GlideFinalScaledValue = glideFinalValue,
                GlideEndValue = initialValue
            };
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose)) {
                DebugMe($"ScalableRealSnapshotStorageGenericStorage: CurValue {((RealValueEventArgs)GetUngroupedValueToUse()).RealValue} MinScaled {realFunc.MinScaledValue} MaxScaled {realFunc.MaxScaledValue} GlideStart {finalValue} GlideEnd {initialValue} GlideInitial {glideInitialValue} GlideFinal {glideFinalValue}");
            }
            // With no filter, the crossfade entry uses the function's own regularity and regular;
            // a filter substitutes its own pair.
            if (null == filterArgs) {
                crossfadeCollection.Add(this.GenericFunction.GenericAssignerFunction.Regularity, this.GenericFunction.GenericAssignerFunction.Regular, this.m_autoSection, this, TransitionStyle.PercentageFade);
            } else {
                crossfadeCollection.Add(filterArgs.Regularity, filterArgs.Regular, this.m_autoSection, this, TransitionStyle.PercentageFade);
            }
        }


        /// <summary>
        /// Each value is clamped independently to [MinScaledValue, MaxScaledValue]; values already
        /// inside the range pass through unchanged.
        /// </summary>
        public void GetGlideInitialAndFinalValues(double startValue, double endValue, out double glideInitialValue, out double glideFinalValue) {
            RealGenericFunction realFunc = this.GenericFunction as RealGenericFunction;
            glideInitialValue = startValue;
            glideFinalValue = endValue;
            if (glideInitialValue < realFunc.MinScaledValue) {
                glideInitialValue = realFunc.MinScaledValue;
            } else if (glideInitialValue > realFunc.MaxScaledValue) {
                glideInitialValue = realFunc.MaxScaledValue;
            }
            if (glideFinalValue < realFunc.MinScaledValue) {
                glideFinalValue = realFunc.MinScaledValue;
            } else if (glideFinalValue > realFunc.MaxScaledValue) {
                glideFinalValue = realFunc.MaxScaledValue;
            }
        }
    }
}
