/*
 * Bridges assigner control callbacks to a set of bool DSP coefficients chosen by coefficient
 * number, regularity and regular. The constructor looks the coefficients up once through the
 * DspManagerStore singleton. Prepare records the latest prepare data and drives the coefficients
 * off whenever output is not valid. Display turns each LED or bool value into a state and sends
 * it, but only while that recorded output validity is Valid. If the lookup fails, nothing is ever
 * sent.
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
    /// <summary>
    /// Allows a bool CoefficientSender to be used with assigners
    /// </summary>
    public class BoolCoefficientAssignerControl : AssignerControl
    {
        /// <summary>
        /// Stays null when the number is null; otherwise it holds whatever the lookup left in its
        /// out argument, and UpdateCoefficient checks for null before sending.
        /// </summary>
        private readonly IReadOnlyList<BoolDspCoefficient> m_dspCoefficients;
        /// <summary>
        /// Written by Prepare and read by Display, so Display relies on Prepare having run at least
        /// once before it.
        /// </summary>
        private PrepareEventArgs m_lastPrepareData;

        public BoolCoefficientAssignerControl(DspItemNumber dspCoefficientNumber, string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex = 0)
            : this(dspCoefficientNumber, new ControlId(controlName, controlRegularity, controlRegular, controlIndex))
        { }

        public BoolCoefficientAssignerControl(DspItemNumber dspCoefficientNumber, ControlId controlId)
            : base(controlId)
        {
            PriroraAssert.Assert(dspCoefficientNumber != null);
            // The null check short-circuits, so the lookup is never tried with a null number; a
            // failure is only traced and construction still completes.
            if (dspCoefficientNumber == null || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(dspCoefficientNumber, controlId.Regularity, controlId.Regular, out m_dspCoefficients))
            {
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find coefficients for {dspCoefficientNumber} with ControlId {controlId}");
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_lastPrepareData = e;
            if (m_lastPrepareData.OutputValid != OutputValidity.Valid)
            {
                UpdateCoefficient(false);
            }
        }

        public override void Display(ValueEventArgs e)
        {
            if (m_lastPrepareData.OutputValid == OutputValidity.Valid)
            {
                bool state;
                if (e is LedValueEventArgs ledValue)
                {
                    // Any LED status other than Off counts as on.
                    state = ledValue.LedStatus != LedStatus.Off;
                }
                else if (e is BoolValueEventArgs boolValue)
                {
                    state = boolValue.BoolValue;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, $"{this} received unsupported display value {e}");
                    // An unsupported value type drives the coefficients off rather than leaving
                    // the last state in place.
                    state = false;
                }
                UpdateCoefficient(state);
            }
        }

        private void UpdateCoefficient(bool state)
        {
            if (m_dspCoefficients == null)
            {
                return;
            }
            m_dspCoefficients.SendCoefficient(state);
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(BoolCoefficientAssignerControl), SourceLevels.Information);
    }
}
