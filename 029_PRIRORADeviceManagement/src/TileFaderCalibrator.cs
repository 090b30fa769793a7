/*
 * Calibrates all faders of one device on a separate thread. Each controller starts calibration,
 * then the device steps through every calibration position, taking readings after a settle delay.
 * Optionally the device is asked to calibrate touch and the thread waits for completion or
 * disconnection. Finally calibration ends and the controllers go to the store delegate while the
 * device is still connected. The controller list is frozen once CalibrateFaders is first called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.DeviceManagement
{
    public class TileFaderCalibrator : ICalibratesFaders, IDisposable
    {
        /// <summary>
        /// True only while CalibrateThread is running. It is cleared in its finally block.
        /// </summary>
        public bool InFaderCalibrationMode
        {
            get;
            private set;
        }
        /// <summary>
        /// Receives the device serial and all controllers after calibration finishes on a connected
        /// device.
        /// </summary>
        public delegate void StoreFaderCalibrationDelegate(String tileSerial, List<FaderController> faderControllers);

        public TileFaderCalibrator(PriroraDevice priroraDevice, bool touchCalibrationRequired, StoreFaderCalibrationDelegate storeFaderCalibrationDelegate)
        {
            m_priroraDevice = priroraDevice;
            m_faderControllers = new List<FaderController>();
            m_calibrateFaderTouch = touchCalibrationRequired;
            m_storeFaderCalibrationDelegate = storeFaderCalibrationDelegate;
        }

        public TileFaderCalibrator(PriroraDevice priroraDevice, IReadOnlyList<FaderController> faderControllers, bool touchCalibrationRequired, StoreFaderCalibrationDelegate storeFaderCalibrationDelegate)
            :this(priroraDevice, touchCalibrationRequired, storeFaderCalibrationDelegate)
        {
            AddFaderControllers(faderControllers);
        }

        /// <summary>
        /// Replaces the list with a copy. This is ignored and logged after any call to
        /// CalibrateFaders.
        /// </summary>
        public void SetFaderControllers(IReadOnlyList<FaderController> faderControllers)
        {
            if (m_calibrationEverInvoked)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{nameof(SetFaderControllers)} called after calibration has been invoked. Ignoring request.");
                return;
            }

            m_faderControllers = new List<FaderController>(faderControllers);
        }

        /// <summary>
        /// Appends to the existing list under the same freeze rule.
        /// </summary>
        public void AddFaderControllers(IReadOnlyList<FaderController> faderControllers)
        {
            if (m_calibrationEverInvoked)
            {
                s_trace.TraceEvent(TraceEventType.Error, $"{nameof(AddFaderControllers)} called after calibration has been invoked. Ignoring request.");
                return;
            }

            m_faderControllers.AddRange(faderControllers);
        }
        
        public void CalibrateFaders(bool longInitialPause = false)
        {
            // Set before any check, so the list is frozen even if no thread is started.
            m_calibrationEverInvoked = true;

            s_trace.TraceEvent(TraceEventType.Verbose, "Requesting fader calibration of {0} faders for 0x{1:X4}", m_faderControllers.Count, m_priroraDevice.TileId);

            // With no controllers, nothing happens and no thread starts.
            if (m_faderControllers.Count > 0)
            {
                try
                {
                    // Refuses a new run while any controller is still in calibration mode from a
                    // previous one.
                    if (m_faderControllers.Exists(p => p.InCalibrationMode))
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Still running last calibration.");
                        return;
                    }

                    Thread thread = new Thread(CalibrateThread)
                    {
                        IsBackground = true,
                        Name = "Tile Fader Calibrate Thread"
                    };
                    ThreadManager.Add(thread);
                    // The flag is passed as the thread argument and cast back to bool in
                    // CalibrateThread.
                    thread.Start(longInitialPause);
                }
                catch(Exception exc)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "CalibrateFaders error: {0}", exc.Message);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }
        }

        private void CalibrateThread(Object o)
        {
            ThreadManager.Add((string)null);
            try
            {
                bool longInitialPause = (bool)o;

                s_trace.TraceEvent(TraceEventType.Information, 0, "Starting fader calibration for tile: 0x{0:X4}", m_priroraDevice.TileId);

                InFaderCalibrationMode = true;

                // Every controller enters calibration before the initial pause.
                foreach (FaderController faderController in m_faderControllers)
                {
                    faderController.StartCalibration();
                }

                // Gives the faders 3 s, or 750 ms by default, before the first step.
                Thread.Sleep(longInitialPause ? 3000 : 750);

                // For each step, controllers that are not cancelled are moved to the step
                // position. After 750 ms a reading is taken from every controller, including
                // cancelled ones.
                for (int calibrationStepIndex = 0; calibrationStepIndex < FaderController.NumCalibrationSteps; calibrationStepIndex++)
                {
                    bool allFadersCancelled = true;

                    foreach (FaderController faderController in m_faderControllers)
                    {
                        if (!faderController.CalibrationCancelled)
                        {
                            faderController.SetPositionFromCalibrationStep(calibrationStepIndex);
                            allFadersCancelled = false;
                        }
                    }

                    // Leaving early still runs touch calibration and EndCalibration below.
                    if (allFadersCancelled)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, "Fader calibration for tile: 0x{0:X4} cancelled for all faders", m_priroraDevice.TileId);
                        break;
                    }

                    Thread.Sleep(750);

                    foreach (FaderController faderController in m_faderControllers)
                    {
                        faderController.AddCalibrationReading(calibrationStepIndex);
                    }
                }

                if (m_calibrateFaderTouch && m_priroraDevice.IsConnected)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Starting fader touch calibration for tile: 0x{0:X4}", m_priroraDevice.TileId);
                    // Reset first so a completion signal left over from earlier cannot end this
                    // wait at once. The flag lets HandleTileDisconnect release the wait.
                    m_touchCalibrationCompleteEvent.Reset();
                    m_waitingForTouchCalibration = true;
                    StartFaderTouchCalibration();

                    // Waits up to 14 s for TouchCalibrationComplete or a disconnect. A timeout is
                    // only logged and calibration still ends normally.
                    if (m_touchCalibrationCompleteEvent.WaitOne(14000))
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Finished waiting for fader touch calibration to complete for tile: 0x{0:X4}", m_priroraDevice.TileId);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "Timed out waiting for fader touch calibration to complete for tile: 0x{0:X4}", m_priroraDevice.TileId);
                    }

                    m_waitingForTouchCalibration = false;
                }

                // Runs for all controllers after a cancel or timeout too, but is skipped if an
                // exception occurs earlier in the try.
                foreach (FaderController faderController in m_faderControllers)
                {
                    faderController.EndCalibration();
                }

                // Nothing is stored if the device disconnected during calibration.
                if (m_priroraDevice.IsConnected)
                {
                    m_storeFaderCalibrationDelegate?.Invoke(m_priroraDevice.Serial, m_faderControllers);
                }
            }
            catch(Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CalibrateThread error: {0}", ex.Message);

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // Cleared even when the thread fails, so later checks do not treat the device as
                // still calibrating.
                InFaderCalibrationMode = false;
            }
        }

        /// <summary>
        /// Sends a payload-free request under a fixed queue key.
        /// </summary>
        private void StartFaderTouchCalibration()
        {
            TxMessage msg = TxMessage.Allocate(MessageCodes.USB_START_FADER_TOUCH_CALIBRATION);
            msg.End();

            m_priroraDevice.QueueForSend("StartFaderTouchCalibration", msg, false);
        }

        /// <summary>
        /// Called when the device reports that touch calibration is done. If no one is waiting, the
        /// event stays set until the next run resets it.
        /// </summary>
        void ICalibratesFaders.TouchCalibrationComplete()
        {
            m_touchCalibrationCompleteEvent.Set();
        }

        /// <summary>
        /// Only acts during a touch-calibration wait, so the calibration thread does not sit out
        /// the full 14 s timeout.
        /// </summary>
        public void HandleTileDisconnect()
        {
            // If we're waiting for touch calibration to complete, the fact that the device has disconnected must be considered a completion
            if (m_waitingForTouchCalibration)
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Tile Disconnect cancelling wait for fader touch calibration for tile 0x{0:X4}", m_priroraDevice.TileId);
                m_touchCalibrationCompleteEvent.Set();
            }
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Must not run while CalibrateThread may still wait on or reset this event.
                m_touchCalibrationCompleteEvent.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly AutoResetEvent m_touchCalibrationCompleteEvent = new AutoResetEvent(false);
        private bool m_waitingForTouchCalibration;
        private readonly PriroraDevice m_priroraDevice;
        /// <summary>
        /// Replaced by SetFaderControllers and extended by AddFaderControllers, but left unchanged
        /// once calibration has been invoked.
        /// </summary>
        private List<FaderController> m_faderControllers;
        private readonly bool m_calibrateFaderTouch;
        private bool m_calibrationEverInvoked;
        private readonly StoreFaderCalibrationDelegate m_storeFaderCalibrationDelegate;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(TileFaderCalibrator), SourceLevels.Information);
    }
}
