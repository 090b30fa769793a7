/*
 * Exposes boolean DSP coefficients as a mutable switch-style generic function. The constructor
 * wires a switch assigner function, storage picked by storageClass and no grouping. It then looks
 * up the coefficients and finally calls RefreshHardware, so the list is assigned before that call.
 * UpdateHardware sends the current bool value. A failed lookup only logs, and later sends become
 * no-ops.
 */
namespace PRIRORA.IxmeZo.Assigner {
    using System.Collections.Generic;
    using System.Diagnostics;
    using AssignerLib;
    using DspCoefficients;
    using DspManagement;
    using GenericFunctionLib;
    using Network;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    public class BoolCoefficientGenericFunction : BoolGenericFunction {
        private readonly IReadOnlyList<BoolDspCoefficient> m_boolDspCoefficientsToSend;

        public BoolCoefficientGenericFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, DspItemNumber dspCoefficientNumber, BoolValueEventArgs initValue, GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.FunctionSoftPresetable)
            : base(initValue: initValue, immutable: false) {

            SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, regularity),
                new NoGenericGrouping(this)
            );

            // The store lookup runs only for a non-null number; either failure logs the error and
            // continues.
            if (dspCoefficientNumber == null || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(dspCoefficientNumber, regularity, regular, out m_boolDspCoefficientsToSend)) {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficients for {dspCoefficientNumber} (regularity {regularity}, regular {regular})");
            }

            // Runs after the coefficient field is assigned, so UpdateHardware sees the lookup
            // result.
            RefreshHardware();
        }

        /// <summary>
        /// Reads CurrentBoolValue, traces it and sends it to every found coefficient.
        /// </summary>
        protected override void UpdateHardware() {
            bool val = CurrentBoolValue.BoolValue;

            s_trace.TraceEvent(TraceEventType.Verbose, "Setting bool value to {0} for '{1}'", val, GenericAssignerFunction.Id);

            // Null after a failed lookup, in which case nothing is sent.
            m_boolDspCoefficientsToSend?.SendCoefficient(val);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BoolCoefficientGenericFunction), SourceLevels.Information);
    }
}
