/*
 * Exposes a bool DSP coefficient as a switch-style generic function. The constructor wires up the
 * assigner switch, storage chosen by storage class and no grouping. It then looks up the
 * coefficients for the number, regularity and regular, and calls RefreshHardware. Each
 * UpdateHardware sends the current bool value to those coefficients. A failed lookup is traced,
 * and the function keeps working but sends nothing.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.SimpleControlProtocol.Assigner
{
    public class BoolCoefficientGenericFunction : BoolGenericFunction
    {
        private readonly IReadOnlyList<BoolDspCoefficient> m_boolDspCoefficientsToSend;

        public BoolCoefficientGenericFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            DspItemNumber dspCoefficientNumber,
            BoolValueEventArgs initValue,
            GenericFunctionStorageClass storageClass = GenericFunctionStorageClass.FixedClearAtStartup)
            : base(initValue)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                GenericFunctionResources.MakeGenericStorage(storageClass, this, regularity),
                new NoGenericGrouping(this));

            if (dspCoefficientNumber == null || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(dspCoefficientNumber, regularity, regular, out m_boolDspCoefficientsToSend))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficients for {dspCoefficientNumber} (regularity {regularity}, regular {regular})");
            }
            // Runs after the lookup, so the coefficient list is already set if this refresh
            // reaches UpdateHardware.
            RefreshHardware();
        }

        protected override void UpdateHardware()
        {
            bool state = CurrentBoolValue.BoolValue;

            // The doubled braces leave literal {0} and {1} placeholders, which TraceEvent fills
            // from state and the function id.
            s_trace.TraceEvent(TraceEventType.Verbose, $"Setting bool value to {{0}} for '{{1}}'", state, GenericAssignerFunction.Id);
            // Null when the number was null or the lookup failed; the value is still traced but
            // not sent.
            if (m_boolDspCoefficientsToSend == null)
            {
                return;
            }

            m_boolDspCoefficientsToSend.SendCoefficient(state);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BoolCoefficientGenericFunction), SourceLevels.Information);
    }
}
