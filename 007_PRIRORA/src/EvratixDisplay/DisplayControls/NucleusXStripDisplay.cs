/*
 * Drives the test-mode view of one strip's display. The constructor registers seven assigner
 * controls on the device, whose events write colours, laws and values into m_currentInfo, and
 * starts a background thread that draws them through m_quanoVia. Update copies m_currentInfo into
 * m_updateInfo under m_updateInfoLock and signals m_doUpdateResetEvent. The thread takes that
 * snapshot under the same lock, compares it with what it last drew, and redraws only the regions
 * that changed, with a 40 ms pause after each pass. ResendLatestValues sets a flag that makes the
 * next pass redraw everything, and nothing is drawn while test mode is off.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.LogitonixDisplay.DisplayControls;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Threading;
namespace PRIRORA.EvratixDisplay.DisplayControls
{
    /// <summary>
    /// This NucleusXStripDisplay corresponds to a Nucleus X single Strip display control.
    /// </summary>
    public class NucleusXStripDisplay : QuanoViaControl, IDisposable
    {
        public NucleusXStripDisplay(PriroraDevice device, byte stripIndex, int stripRegular, QuanoVia quanoVia) : base(quanoVia)
        {

            // Every AddControl call below needs the device, so a missing one is reported before
            // any control is built.
            PriroraAssert.Assert(device != null, "NucleusXStripDisplay was provided with an invalid PriroraDevice");

            m_stripIndex = stripIndex;

            // Test-mode switch: PrepareChanged records whether its output is valid, and
            // DisplayChanged reads the LED state; together they decide m_testModeActive.
            EventAssignerControl testModeActiveCtrl = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.TestModeActive", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            testModeActiveCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>(TestModeActiveCtrl_PrepareChanged);
            testModeActiveCtrl.DisplayChanged += new EventHandler<ValueEventArgs>(TestModeActiveCtrl_DisplayChanged);
            device.AddControl(testModeActiveCtrl);

            EventAssignerControl testStripEncoderCtrl = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.Encoder", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            // Encoder and fader controls each get two PrepareChanged handlers, run in subscription
            // order: the first stores the LED colour, the second the law. The DisplayChanged
            // lambda reads the law field when it fires, not when it was subscribed, so values are
            // converted with the most recently prepared law.
            testStripEncoderCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>((sender, e) => { UpdateLedColourTypeFromPrepareArgs(sender, e, ref m_currentInfo.m_testStripEncoderColour); });
            testStripEncoderCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>((_, e) => { UpdateLawFromPrepareArgs(e, ref m_stripEncoderLaw); });
            testStripEncoderCtrl.DisplayChanged += new EventHandler<ValueEventArgs>((sender, e) => { UpdateControlValueFromRealArgs(sender, e, m_stripEncoderLaw, ref m_currentInfo.m_testStripEncoderValue); });
            device.AddControl(testStripEncoderCtrl);

            EventAssignerControl testRightEncoderCtrl = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.RightEncoder", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            testRightEncoderCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>((sender, e) => { UpdateLedColourTypeFromPrepareArgs(sender, e, ref m_currentInfo.m_testRightEncoderColour); });
            testRightEncoderCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>((_, e) => { UpdateLawFromPrepareArgs(e, ref m_rightEncoderLaw); });
            testRightEncoderCtrl.DisplayChanged += new EventHandler<ValueEventArgs>((sender, e) => { UpdateControlValueFromRealArgs(sender, e, m_rightEncoderLaw, ref m_currentInfo.m_testRightEncoderValue); });
            device.AddControl(testRightEncoderCtrl);

            EventAssignerControl testFaderCtrl = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.Fader", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            testFaderCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>((sender, e) => { UpdateLedColourTypeFromPrepareArgs(sender, e, ref m_currentInfo.m_testStripFaderColour); });
            testFaderCtrl.PrepareChanged += new EventHandler<PrepareEventArgs>((_, e) => { UpdateLawFromPrepareArgs(e, ref m_faderLaw); });
            testFaderCtrl.DisplayChanged += new EventHandler<ValueEventArgs>((sender, e) => { UpdateControlValueFromRealArgs(sender, e, m_faderLaw, ref m_currentInfo.m_testStripFaderValue); });
            device.AddControl(testFaderCtrl);

            EventAssignerControl testFootSwitchACtrl = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.FootSwitchA", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            // Foot switches and the border take only a colour from their display events; they
            // carry no law or numeric value.
            testFootSwitchACtrl.DisplayChanged += new EventHandler<ValueEventArgs>((sender, e) => { UpdateLedColourTypeFromLedArgs(sender, e, ref m_currentInfo.m_testFootSwitchA); });
            device.AddControl(testFootSwitchACtrl);

            EventAssignerControl testFootSwitchBCtrl = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.FootSwitchB", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            testFootSwitchBCtrl.DisplayChanged += new EventHandler<ValueEventArgs>((sender, e) => { UpdateLedColourTypeFromLedArgs(sender, e, ref m_currentInfo.m_testFootSwitchB); });
            device.AddControl(testFootSwitchBCtrl);

            EventAssignerControl border = new EventAssignerControl("Logitonix.DisplayTile.Strip.Display.Test.Border", AssignerRegularity.PerTileStripRegularity, stripRegular, (byte)0);
            border.DisplayChanged += new EventHandler<ValueEventArgs>((sender, e) => { UpdateLedColourTypeFromLedArgs(sender, e, ref m_currentInfo.m_testBorderColour); });
            device.AddControl(border);

            // As a background thread it does not keep the process alive on its own.
            Thread updateThread = new Thread(DisplayUpdateThread);
            updateThread.IsBackground = true;
            updateThread.Name = string.Format("NucleusXStripDisplayControlCollection Strip{0} Update Display Thread", stripRegular);
            ThreadManager.Add();
            updateThread.Start();
        }

        /// <summary>
        /// Each signal of m_doUpdateResetEvent triggers one drawing pass. Because the event
        /// auto-resets, several Update calls during a pass collapse into a single further pass that
        /// uses the latest snapshot.
        /// </summary>
        private void DisplayUpdateThread()
        {
            ThreadManager.Add();
            UpdateInfo currentInfo = new UpdateInfo();
            // oldInfo holds what the last pass drew; null means nothing is known to be on screen.
            // Since oldInfo?.field is null when oldInfo is null, every comparison below is then
            // true and every region is drawn.
            UpdateInfo? oldInfo = null;

            while (m_doUpdateResetEvent.WaitOne())
            {
                try
                {
                    lock (m_updateInfoLock)
                    {
                        // Copying under the lock gives the pass one consistent snapshot while the
                        // handlers keep changing m_currentInfo.
                        currentInfo.Copy(m_updateInfo);
                        // Forgetting what was drawn makes this pass draw everything again.
                        if (m_resendLatestValues)
                        {
                            m_resendLatestValues = false;
                            oldInfo = null;
                        }
                    }

                    if (currentInfo.m_testModeActive)
                    {
                        // Entering test mode, or redrawing from scratch, fills the whole 128 by
                        // 160 area in dim white, with arguments read as x, y, width, height. It
                        // then clears oldInfo so every element is drawn again on top of the new
                        // background.
                        if (!oldInfo.HasValue || !oldInfo.Value.m_testModeActive)
                        {
                            m_quanoVia.DrawBox(0, 0, 128, 160, LedColourType.m_dimWhite, "testModeBackground");
                            oldInfo = null;
                        }

                        if (oldInfo?.m_testBorderColour != currentInfo.m_testBorderColour)
                        {
                            // A one-pixel frame on all four edges: rows 0 and 159, columns 0 and
                            // 127.
                            m_quanoVia.DrawBox(0, 0, 128, 1, currentInfo.m_testBorderColour, "testBorderTop");
                            m_quanoVia.DrawBox(0, 0, 1, 160, currentInfo.m_testBorderColour, "testBorderLeft");
                            m_quanoVia.DrawBox(0, 159, 128, 1, currentInfo.m_testBorderColour, "testBorderBottom");
                            m_quanoVia.DrawBox(127, 0, 1, 160, currentInfo.m_testBorderColour, "testBorderRight");
                        }

                        if (oldInfo?.m_testFootSwitchA != currentInfo.m_testFootSwitchA)
                        {
                            // The two foot-switch boxes share rows 1 to 19 inside the frame: A
                            // covers columns 1 to 63 and B covers columns 64 to 126.
                            m_quanoVia.DrawBox(1, 1, 63, 19, currentInfo.m_testFootSwitchA, "testFootSwitchA");
                        }

                        if (oldInfo?.m_testFootSwitchB != currentInfo.m_testFootSwitchB)
                        {
                            m_quanoVia.DrawBox(64, 1, 63, 19, currentInfo.m_testFootSwitchB, "testFootSwitchB");
                        }

                        // A bar is redrawn when either its value or its colour changes, since both
                        // affect what it shows.
                        if ((oldInfo?.m_testStripEncoderValue != currentInfo.m_testStripEncoderValue)
                            || (oldInfo?.m_testStripEncoderColour != currentInfo.m_testStripEncoderColour))
                        {
                            // Strip encoder bar: columns 1 to 95, rows 20 to 51, just below the
                            // foot switches.
                            DrawHorizontalBar(1, 20, 95, 32, currentInfo.m_testStripEncoderValue, currentInfo.m_testStripEncoderColour, "testStripEncoder");
                        }

                        if ((oldInfo?.m_testRightEncoderValue != currentInfo.m_testRightEncoderValue)
                            || (oldInfo?.m_testRightEncoderColour != currentInfo.m_testRightEncoderColour))
                        {
                            // Right encoder bar: columns 96 to 126, rows 20 to 158, the right-hand
                            // side of everything below the foot switches.
                            DrawVerticalBar(96, 20, 31, 139, currentInfo.m_testRightEncoderValue, currentInfo.m_testRightEncoderColour, "testRightEncoder");
                        }

                        if ((oldInfo?.m_testStripFaderValue != currentInfo.m_testStripFaderValue)
                            || (oldInfo?.m_testStripFaderColour != currentInfo.m_testStripFaderColour))
                        {
                            // Fader area spans rows 52 to 158, with a solid box in columns 1 to 23
                            // and the value bar in columns 24 to 95. Together they fill the space
                            // left under the strip encoder bar.
                            m_quanoVia.DrawBox(1, 52, 23, 107, currentInfo.m_testStripFaderColour, "faderFullHeightBox");
                            DrawVerticalBar(24, 52, 72, 107, currentInfo.m_testStripFaderValue, currentInfo.m_testStripFaderColour, "faderValue");
                        }
                    }

                    // Protect the display from being updated too frequently
                    Thread.Sleep(40);

                    // oldInfo is recorded only after a pass completes, so if drawing throws it
                    // keeps the previous snapshot and the changed regions are tried again on the
                    // next pass. With test mode off this still stores m_testModeActive as false,
                    // so turning it on later redraws the background.
                    oldInfo = new UpdateInfo
                    {
                        m_testModeActive = currentInfo.m_testModeActive,
                        m_testRightEncoderColour = currentInfo.m_testRightEncoderColour,
                        m_testRightFaderColour = currentInfo.m_testRightFaderColour,
                        m_testStripEncoderColour = currentInfo.m_testStripEncoderColour,
                        m_testStripFaderColour = currentInfo.m_testStripFaderColour,
                        m_testFootSwitchA = currentInfo.m_testFootSwitchA,
                        m_testFootSwitchB = currentInfo.m_testFootSwitchB,
                        m_testBorderColour = currentInfo.m_testBorderColour,
                        m_testStripFaderValue = currentInfo.m_testStripFaderValue,
                        m_testRightEncoderValue = currentInfo.m_testRightEncoderValue,
                        m_testStripEncoderValue = currentInfo.m_testStripEncoderValue
                    };
                }
                catch (Exception ex)
                {
                    // The exception is logged as critical. Unless the process is set to terminate
                    // on unhandled exceptions, the loop carries on and waits for the next signal;
                    // the rethrow ends the thread.
                    s_trace.TraceEvent(TraceEventType.Critical, 0, ex.ToString());
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
            }          
        }

        /// <summary>
        /// Draws the latest values again, as after the tile reconnects.
        /// </summary>
        public void ResendLatestValues()
        {
            // The flag is set under the same lock the thread reads it with, so the next pass sees
            // it together with the snapshot that Update takes.
            lock (m_updateInfoLock)
            {
                m_resendLatestValues = true;
            }
            // Update wakes the thread; without it the flag would wait for the next value change.
            Update();
        }

        /// <summary>
        /// Called after each handler change to publish m_currentInfo to the thread. Copying into
        /// m_updateInfo instead of sharing m_currentInfo keeps the thread's read under the lock
        /// consistent.
        /// </summary>
        protected override void Update()
        {
            lock (m_updateInfoLock)
            {
                m_updateInfo.Copy(m_currentInfo);
            }

            // Signalled outside the lock, because the thread takes the lock itself when it wakes.
            m_doUpdateResetEvent.Set();
        }

        /// <summary>
        /// TestModeActive changed this updates when TestModeActive toggles
        /// </summary>
        private void TestModeActiveCtrl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            // Only OutputValidity.True counts as valid. When the output becomes invalid, test mode
            // is forced off and the change published; becoming valid changes nothing until a
            // display event arrives.
            TestModeActiveOutputValid = e.OutputValid == OutputValidity.True;
            if (!TestModeActiveOutputValid)
            {
                m_currentInfo.m_testModeActive = false;
                Update();
            }
        }

        private void TestModeActiveCtrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            // Display events are ignored while the output is invalid, so m_testModeActive stays
            // false.
            if (TestModeActiveOutputValid)
            {
                // The check fails for null or for any other args type; the warning is logged and
                // the state is left unchanged.
                if (!((e as LedValueEventArgs) is LedValueEventArgs ledEventArgs))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, string.Format("TestModeActiveCtrl Received unexpected args {0}. Expected led args", e));
                    return;
                }

                // Only LedStatus.On turns test mode on; any other status turns it off.
                m_currentInfo.m_testModeActive = ledEventArgs.LedStatus == LedStatus.On;
                Update();
            }
        }

        private readonly byte m_stripIndex;
        /// <summary>
        /// Snapshot handed from Update to the drawing thread; read and written only under
        /// m_updateInfoLock.
        /// </summary>
        private UpdateInfo m_updateInfo;
        /// <summary>
        /// Working state written by the event handlers and copied out by Update.
        /// </summary>
        private UpdateInfo m_currentInfo;
        private readonly object m_updateInfoLock = new object();
        /// <summary>
        /// Starts unsignalled, so the thread draws nothing until the first Update.
        /// </summary>
        private readonly AutoResetEvent m_doUpdateResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by ResendLatestValues and cleared by the next pass, both under m_updateInfoLock.
        /// </summary>
        private bool m_resendLatestValues;

        /// <summary>
        /// A value type, so assigning or copying it gives an independent snapshot; the thread can
        /// keep oldInfo while m_currentInfo changes.
        /// </summary>
        struct UpdateInfo
        {
            public bool m_testModeActive;
            public LedColourType m_testRightEncoderColour;
            public LedColourType m_testRightFaderColour;
            public LedColourType m_testStripEncoderColour;
            public LedColourType m_testStripFaderColour;
            public LedColourType m_testFootSwitchA;
            public LedColourType m_testFootSwitchB;
            public LedColourType m_testBorderColour;

            public double m_testStripFaderValue;
            public double m_testRightEncoderValue;
            public double m_testStripEncoderValue;

            /// <summary>
            /// Copies every field. A field added to the struct must also be added here and to the
            /// oldInfo initialiser in DisplayUpdateThread, or it will not reach the drawing thread.
            /// </summary>
            public void Copy(UpdateInfo info)
            {
                m_testModeActive = info.m_testModeActive;
                m_testRightEncoderColour = info.m_testRightEncoderColour;
                m_testRightFaderColour = info.m_testRightFaderColour;
                m_testStripEncoderColour = info.m_testStripEncoderColour;
                m_testStripFaderColour = info.m_testStripFaderColour;
                m_testFootSwitchA = info.m_testFootSwitchA;
                m_testFootSwitchB = info.m_testFootSwitchB;
                m_testBorderColour = info.m_testBorderColour;
                m_testStripFaderValue = info.m_testStripFaderValue;
                m_testRightEncoderValue = info.m_testRightEncoderValue;
                m_testStripEncoderValue = info.m_testStripEncoderValue;
            }
        }

        /// <summary>
        /// Suppressing finalization pairs with the guarded Dispose below, so the event is released
        /// once.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_disposed makes repeated calls harmless. When called with false, only the flag is set
        /// and the event is left alone.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (!m_disposed)
            {
                if (canDisposeManagedResources)
                {
                    m_doUpdateResetEvent?.Dispose();
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Each law is set from PrepareChanged on the matching control and used to turn that
        /// control's real values into the value fields; each stays null until its first prepare
        /// event.
        /// </summary>
        private PRIRORA.TalbeVik.Laws.ILaw m_faderLaw;
        private PRIRORA.TalbeVik.Laws.ILaw m_rightEncoderLaw;
        private PRIRORA.TalbeVik.Laws.ILaw m_stripEncoderLaw;
        /// <summary>
        /// Shared by all instances. Warnings and above are traced, which covers both the
        /// unexpected-args warning and the critical exception log.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NucleusXStripDisplay), SourceLevels.Warning);
        private bool m_disposed = false;
    }
}
