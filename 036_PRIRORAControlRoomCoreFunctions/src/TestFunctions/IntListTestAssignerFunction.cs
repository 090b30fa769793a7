/*
 * Test function that holds a list of integers and republishes it to displays when it is created
 * and whenever it receives an IntListValueEventArgs; other input types are ignored.
 */
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.ControlRoomCore.Functions.TestFunctions
{
    public class IntListTestAssignerFunction : TestAssignerFunction
    {
        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("IntListTestAssignerFunction");

        private IReadOnlyList<int> m_currentIntList;

        public IntListTestAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, List<int> initialCurrentIntList)
            : base(name, regularity, regular, index)
        {
            m_currentIntList = initialCurrentIntList;
            // Publishes the initial list at once, so a null initial list makes ToList throw here.
            UpdateOutput();
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is IntListValueEventArgs intListValueEventArgs)
            {
                m_currentIntList = intListValueEventArgs.IntListValue;
                UpdateOutput();
            }
        }

        private void UpdateOutput()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "About to apply new integer List : {0}", m_currentIntList);
            // ToList sends a new list built from the stored one, so displays never receive the
            // stored list object itself.
            var returnIntListValue = new IntListValueEventArgs(m_currentIntList.ToList());
            SendToDisplays(returnIntListValue);
        }
    }
}
