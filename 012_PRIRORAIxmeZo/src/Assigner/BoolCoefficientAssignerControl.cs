/*
 * Forwards the on/off state of an assigner control to a list of boolean DSP coefficients. The
 * constructor looks up the coefficients in DspManagerStore by item number, regularity and regular.
 * If the lookup fails, it logs an error and the list stays unusable, so sends do nothing. Prepare
 * stores its arguments and forces the coefficients to false when output is not OK. Display reads
 * that stored state, so Prepare has to run first, and only while output is OK does it turn an LED
 * or bool value into a state and send it.
 */
namespace PRIRORA.IxmeZo.Assigner {
    using System.Collections.Generic;
    using System.Diagnostics;
    using AssignerLib;
    using DspCoefficients;
    using DspManagement;
    using Network;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    public class BoolCoefficientAssignerControl : AssignerControl {
        private readonly IReadOnlyList<BoolDspCoefficient> m_dspCoefficients;

        /// <summary>
        /// Last arguments given to Prepare; Display reads its OutputValid to decide whether to
        /// forward anything.
        /// </summary>
        private PrepareEventArgs m_lastPrepareData;

        /// <summary>
        /// Builds a ControlId from the separate parts and delegates to the other constructor.
        /// </summary>
        public BoolCoefficientAssignerControl(DspItemNumber dspCoefficientNumber, string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex)
            : this(dspCoefficientNumber, new ControlId(controlName, controlRegularity, controlRegular, controlIndex)) {
        }

        public BoolCoefficientAssignerControl(DspItemNumber dspCoefficientNumber, ControlId controlId)
            : base(controlId) {
            PriroraAssert.Assert(dspCoefficientNumber != null);
            // The store lookup only runs for a non-null number; a null number or a failed lookup
            // just logs the error.
            if (dspCoefficientNumber == null || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(dspCoefficientNumber, controlId.Regularity, controlId.Regular, out m_dspCoefficients)) {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficients for {dspCoefficientNumber} with ControlId {controlId}");
            }
        }

        public override void Prepare(PrepareEventArgs e) {
            m_lastPrepareData = e;

            // Invalid output drives the coefficients off; valid output sends nothing here and
            // leaves the value to Display.
            if (m_lastPrepareData.OutputValid != OutputValidity.OutputOk) {
                UpdateCoefficient(false);
            }
        }

        public override void Display(ValueEventArgs e) {
            // Values arriving while output is not OK are dropped, which keeps the false already
            // sent by Prepare.
            if (m_lastPrepareData.OutputValid == OutputValidity.OutputOk) {

                bool state;
                var ledValueEventArgs = e as LedValueEventArgs;
                if (ledValueEventArgs != null) {
                    // Any LED status other than Off counts as on.
                    state = ledValueEventArgs.LedStatus != LedStatus.Off;
                } else {
                    var boolValueEventArgs = e as BoolValueEventArgs;
                    if (boolValueEventArgs != null) {
                        state = boolValueEventArgs.BoolValue;
                    } else {
                        // Other argument types log an error and send false.
                        s_trace.TraceEvent(TraceEventType.Error, $"{this} received unsupported display value {e}");
                        state = false;
                    }
                }

                UpdateCoefficient(state);
            }
        }

        private void UpdateCoefficient(bool state) {
            var coeff = m_dspCoefficients;
            // Null when the constructor lookup failed, in which case nothing is sent.
            coeff?.SendCoefficient(state);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BoolCoefficientAssignerControl), SourceLevels.Information);
    }
}
