/*
 * Holds the single test-mode state and applies it to every registered tile test function. A
 * control named "TileTestModeMonitor" reports mode changes through DisplayChanged, which sets
 * TestModeState. The setter enables or disables device test mode, passes the mode to every
 * function, and starts or stops the soak timer. While running, the timer gives all functions the
 * same colour on each tick and cycles Red, Green, Amber.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    public class TestMode : Singleton<TestMode>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TestMode");

        private TileTestModeType m_testModeState;
        private LedColourType m_soakColour = LedColourType.Red;

        private readonly List<TileTestFunction> m_testFuncs = new List<TileTestFunction>();
        private readonly Timer m_soakTimer;

        public TestMode()
        {
            m_soakTimer = new Timer(SoakTimerCallback);
            // Due time and period of -1 (Timeout.Infinite) leave the timer created but stopped
            // until soak mode starts it.
            m_soakTimer.Change(-1, -1);
            EventAssignerControl control = new EventAssignerControl("TileTestModeMonitor", AssignerRegularity.NotSet, 0, 0);
            control.DisplayChanged += TestModeChanged;
        }

        public void Init()
        {
            
        }

        public void AddFunction(TileTestFunction function)
        {
            PriroraAssert.Assert(function != null);

            // Each function is registered once and takes the current mode before joining the list.
            if (!m_testFuncs.Contains(function))
            {
                function.TestMode = TestModeState;
                m_testFuncs.Add(function);
            }
        }

        private void TestModeChanged(object o, ValueEventArgs e)
        {
            EnumValueEventArgs<TileTestModeType> testModeTypeEvent = e as EnumValueEventArgs<TileTestModeType>;
            if (testModeTypeEvent != null)
            {
                // Events that do not carry a TileTestModeType are ignored.
                TestModeState = testModeTypeEvent.EnumValue;
            }
        }

        public TileTestModeType TestModeState
        {
            set
            {
                m_testModeState = value;
                // Any mode except TestModeOff enables device test mode.
                bool testModeOn = value != TileTestModeType.TestModeOff;
                PriroraDeviceManager.Instance.EnableTestMode(testModeOn);
                foreach (TileTestFunction function in m_testFuncs)
                {
                    function.TestMode = value;
                }

                if (value == TileTestModeType.TestModeSoak)
                {
                    m_soakColour = LedColourType.Red;
                    // Restarts the cycle at Red and applies the first colour at once, instead of
                    // waiting for the first timer tick.
                    SoakTimerCallback(null);
                    StartSoakTimer();
                }
                else
                {
                    StopSoakTimer();
                }
            }

            get
            {
                return m_testModeState;
            }
        }

        private void StartSoakTimer()
        {
            // First tick after 2000 ms, then every 2000 ms.
            m_soakTimer.Change(2000, 2000);
        }

        private void StopSoakTimer()
        {
            m_soakTimer.Change(-1, -1);
        }

        private void SoakTimerCallback(object o)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SoakTimerCallback");
                foreach (TileTestFunction function in m_testFuncs)
                {
                    function.UpdateSoakColour(m_soakColour);
                }

                // Advances only after every function has had the current colour. Off or any other
                // colour stays unchanged.
                switch (m_soakColour)
                {
                    case LedColourType.Red:
                        m_soakColour = LedColourType.Green;
                        break;
                    case LedColourType.Green:
                        m_soakColour = LedColourType.Amber;
                        break;
                    case LedColourType.Amber:
                        m_soakColour = LedColourType.Red;
                        break;
                    // ReSharper disable once RedundantCaseLabel
                    case LedColourType.Off:  
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "SoakTimerCallback failed with {0}",
                    ex);
                // Failures are always traced and rethrown only when the process setting makes
                // unhandled exceptions terminate it; otherwise the timer keeps running.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                // The debug name is cleared in finally, so it is removed whether the callback
                // succeeds or throws.
                ThreadManager.ClearDebugName();
            }
        }
    }
}
