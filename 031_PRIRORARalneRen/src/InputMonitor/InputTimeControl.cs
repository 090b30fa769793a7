/*
 * Holds the latest value of an assigned time function as an integer timeout and runs a callback
 * whenever that value is displayed. CurrentTimeValue has a value only while the last Prepare was
 * Valid and the last Display carried a real value. An invalid Prepare clears the display value
 * through Display(null), which still fires the callback.
 */
using System;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.RalneRen.InputMonitor
{
    internal class InputTimeControl : AssignerControl
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputTimeControl");
        private readonly Action m_valueChangedCallback;

        private PrepareEventArgs m_lastPrepareData;
        private RealValueEventArgs m_lastDisplayData;

        /// <summary>
        /// Convert.ToInt32 rounds halves to even: 1500.5 becomes 1500 and 1501.5 becomes 1502.
        /// </summary>
        public int? CurrentTimeValue
        {
            get
            {
                int? result = null;
                if (m_lastPrepareData != null
                    && m_lastPrepareData.OutputValid == OutputValidity.Valid
                    && m_lastDisplayData != null)
                {
                    result = Convert.ToInt32(m_lastDisplayData.RealValue);
                }

                return result;
            }
        }

        public InputTimeControl(string name, AssignerRegularity regularity, int regular, int index, Action valueChangedCallback)
            : base(name, regularity, regular, index)
        {
            m_valueChangedCallback = valueChangedCallback;
        }

        /// <summary>
        /// The callback runs on every call; null or wrong-typed args also run it and leave
        /// CurrentTimeValue null.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            m_lastDisplayData = e as RealValueEventArgs;
            if (m_lastDisplayData == null && e != null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Display for {0} received ValueEventArgs of unsupported type {1}.", this, e.GetType());
            }

            m_valueChangedCallback();
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_lastPrepareData = e;
            if (m_lastPrepareData.OutputValid != OutputValidity.Valid)
            {
                Display(null);
            }
        }
    }
}
