using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// This class handles adding calibration functionality to a TileAnalogueMeter.  Conceptually this isn't a great separation of
    /// concerns - really the meter display should know about this, but it makes a certain amount of sense to implement this
    /// kind of vari-regular meter-handling functionality**.
    /// 
    /// (** Why is it vari-regular? The nth calibration active button is contextual; it's the same for all n but wants to be displayed
    /// to the left of the n'th meter.)
    /// </summary>
    public class TileAnalogueMeterCalibrator
    {
        // Used only to log warnings from the object instead of raising errors
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TileAnalogueMeterCalibrator), SourceLevels.Information);

        private readonly PriroraDevice m_tileDevice;
        private readonly int m_meterIndex;

        private readonly EventIntAssignerFunction m_selectedCalibrationPointIndexFunction;    // Choose the calibration point to edit
        private readonly ReadonlyRealAssignerFunction m_calibrationLevelFunction;    // Display it.  Note this could perhaps be better implemented as a StaticRepresentableAssignerFunction whose display text is updated rather than a "used for display only" one

        private int m_selectedCalibrationPointIndex;
        private readonly IReadOnlyList<double> m_calibrationPointLevels;

        public static void BuildCalibrationActiveFunction(AssignerRegularity regularity, int regular, int index)
        {
            // The object is only constructed. Registration is assumed to happen in the base
            // constructor, so the reference is not kept.
            new ToggleSwitchFunction("MeterCalibrationActive", regularity, regular, index, new[] { "Cal", "Meter Cal Active", "Meter Calibration Active" }, false);
        }

        /// <summary>
        /// calibrationPointLevels must have at least one entry, because the first and last entries
        /// are read. The levels may be descending, in which case the level display is drawn right
        /// to left.
        /// </summary>
        public TileAnalogueMeterCalibrator(PriroraDevice device, AssignerRegularity tileRegularity, int tileRegular, int meterIndex, IReadOnlyList<double> calibrationPointLevels, bool skipFirstCalibrationPoint = false)
        {
            m_tileDevice = device;
            m_meterIndex = meterIndex;

            // Assume for now that cal points are always used from the left. Not sure how the calPointsFn.CalPointsRequired...
            // ... function avoids showing the lower level marker if it's not needed - maybe it implicitly uses a zero
            m_selectedCalibrationPointIndex = skipFirstCalibrationPoint ? 1 : 0;

            // Create a function for choosing the calibration point to edit - the max limit is the top meter point for our spec. Number of calibration
            // points is nTopMeterPoint + 1 because there's a point at zero.
            m_selectedCalibrationPointIndexFunction = new EventIntAssignerFunction("CalibrationSelectedMeter", tileRegularity, tileRegular, meterIndex, SelectedCalibrationPointChanged, DisplayAs.NormalEnum, m_selectedCalibrationPointIndex, m_selectedCalibrationPointIndex, calibrationPointLevels.Count - 1);

            new LedEventTriggerSwitchAssignerFunction("NudgeMeterCalibrationUp", tileRegularity, tileRegular, meterIndex, new[] { "+", "Meter Cal +", "Meter Calibration +" }, NudgeMeterCalibrationUp, LedStatus.Steady, LedStatus.Off, LedColourType.SwitchControlled);
            new LedEventTriggerSwitchAssignerFunction("NudgeMeterCalibrationDown", tileRegularity, tileRegular, meterIndex, new[] { "-", "Meter Cal -", "Meter Calibration -" }, NudgeMeterCalibrationDown, LedStatus.Steady, LedStatus.Off, LedColourType.SwitchControlled);

            // Create a function for displaying the current calibration point level
            m_calibrationPointLevels = calibrationPointLevels;
            double calLevelMin = m_calibrationPointLevels[0];
            double calLevelMax = m_calibrationPointLevels[m_calibrationPointLevels.Count - 1];
            // The min and max passed to the display function are swapped when the levels fall, so
            // min is always the smaller value.
            bool drawingRtoL = (calLevelMax < calLevelMin);
            m_calibrationLevelFunction = new ReadonlyRealAssignerFunction("MeterCalibrationLevel", tileRegularity, tileRegular, meterIndex, DisplayAs.FixedTwoDecimalPlaces, calLevelMin,
                                                                            drawingRtoL ? calLevelMax : calLevelMin, drawingRtoL ? calLevelMin : calLevelMax, new string[] { "Cal", "Cal Level", "Calibration Level" }, drawingRtoL);

            UpdateMeterCalibrationLevelFunction();
        }

        /// <summary>
        /// Store and update the display for the provided calibration point index
        /// </summary>
        /// <param name="newCalibrationPointIndex"></param>
        private void SelectedCalibrationPointChanged(int newCalibrationPointIndex)
        {
            // The lower bound is 0. The upper bound
            // is Count - 1.
            if (newCalibrationPointIndex >= 0 && newCalibrationPointIndex < m_calibrationPointLevels.Count)
            {
                // Store the new one.  Send the echo message to Tempest and hence the Sirloins so they can recover the point index.
                m_selectedCalibrationPointIndex = newCalibrationPointIndex;
                // Regenerate the real assigner function based on the Tempest response parameters - this is both the send and the update
                // happening at the same time, instead of send-and-display or display-and-send as happens with other objects. It needs to
                // happen here because otherwise UpdateMeterCalibrationLevelFunction() grabs the wrong (former) cal point level.
                m_selectedCalibrationPointIndexFunction.SendIntValue(m_selectedCalibrationPointIndex);
                UpdateMeterCalibrationLevelFunction();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "SelectedCalibrationPointChanged called with invalid point index {0}", newCalibrationPointIndex);
            }
        }

        private void NudgeMeterCalibrationUp()
        {
            NudgeMeterCalibration(+1);
        }

        private void NudgeMeterCalibrationDown()
        {
            NudgeMeterCalibration(-1);
        }

        /// <summary>
        /// NOTE This doesn't update the value displayed on the meter because it will lag on commands from the tile
        /// </summary>
        /// <param name="calibrationDelta"></param>
        private void NudgeMeterCalibration(sbyte calibrationDelta)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "Nudging calibration point {0} by {1}", m_selectedCalibrationPointIndex, calibrationDelta);

            TxMessage txMessage = TxMessage.Allocate(0x5d);             // USB_CALIBRATE_COMP_METER_POSITION
            txMessage.AddByte((byte)m_meterIndex);         // Meter ID
            txMessage.AddByte((byte)m_selectedCalibrationPointIndex);   // Index
            txMessage.AddSByte(calibrationDelta);          // Adjust segment
            txMessage.End();
            m_tileDevice.QueueForSend("TileAnalogueMeterCalibrator.USB_CALIBRATE_COMP_METER_POSITION", txMessage, false);


            // Before Tempest 3215 we sent this message to save the calibration on a keypress.  With Tempest 3215+
            // it's done on a timer on exit
            txMessage = TxMessage.Allocate(0x5d);           // USB_CALIBRATE_COMP_METER_POSITION
            // Meter ID 0xFF is the save command rather than a meter. Meter indices cast to byte
            // must therefore stay below 0xFF.
            txMessage.AddByte(0xFF);                                    // Special id value to save
            txMessage.End();
            m_tileDevice.QueueForSend("TileAnalogueMeterCalibrator.USB_CALIBRATE_COMP_METER_POSITION.SAVE", txMessage, false);
        }

        private void UpdateMeterCalibrationLevelFunction()
        {
            int index = m_selectedCalibrationPointIndex;

            if (index >= 0 && index < m_calibrationPointLevels.Count)
            {
                double calibrationLevel = m_calibrationPointLevels[index];
                m_calibrationLevelFunction.SendValue(calibrationLevel);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "UpdateMeterCalibrationLevelFunction: currently selected meter point index {0} isn't valid.", index);
            }
        }
    }
}
