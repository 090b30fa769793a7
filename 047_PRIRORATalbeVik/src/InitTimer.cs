/*
 * Measures how long named initialisation steps take and prints them to the console as an indented
 * table. Init wraps a synchronous action, while InitStart and InitEnd bracket asynchronous work,
 * and the caller must pass the returned InitData back to InitEnd. A shared counter sets each
 * step's indent level. Entries are stored when they end, so a nested step is listed before the
 * step that contains it. After ShowProgress, each start is also traced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public class InitTimer
    {
        /// <summary>
        /// One counter serves all steps, so overlapping asynchronous steps deepen each other's
        /// level.
        /// </summary>
        int m_indentLevel;
        readonly List<InitData> m_initDataList = new List<InitData>();
        SeverityTraceSource m_trace;
        
        public class InitData
        {
            public string Name{ get; set; }
            public long StartTime{ get; set; }
            public long EndTime{ get; set; }
            public long? RunTime { get; set; }
            public bool Asych{ get; set; }
            public int IndentLevel { get; set; }

            internal void Show(int width)
            {
                // Right-aligns the name; with width 10 at level 2 it is padded to 18 characters.
                var displayName = Name.PadLeft(width+ (IndentLevel * 4));
                // Elapsed time is printed as minutes, seconds and tenths, "=>" marks asynchronous
                // steps, and RunTime, when set, adds its offset from StartTime.
                Console.WriteLine($"{displayName} {TimeSpan.FromMilliseconds(StopwatchHelperFunctions.TimestampTicksToMilliseconds(EndTime - StartTime)).ToString("mm\\:ss\\.f", CultureInfo.InvariantCulture)} {(Asych ? "=>" : "")} {(RunTime.HasValue ? TimeSpan.FromMilliseconds(StopwatchHelperFunctions.TimestampTicksToMilliseconds(RunTime.Value - StartTime)).ToString("mm\\:ss\\.f", CultureInfo.InvariantCulture) : "")}");
            }
        }

        public void ShowProgress(SeverityTraceSource traceSource)
        {
            m_trace = traceSource;
        }

        // use this for synchronous inits 
        public void Init(string name, Action action)
        {
            var initData = InitStart(name);
            action();
            InitEnd(initData);
        }

        // use these 2 functions for asynchronous stuff 
        public InitData InitStart(string name)
        {
            m_indentLevel++;

            var initData = new InitData
            {
                Name = name,
                StartTime = Stopwatch.GetTimestamp(),
                IndentLevel = m_indentLevel
            };
            if (m_trace != null)
            {
                m_trace.TraceEvent(TraceEventType.Information, 0, $"Init '{name}'...");
            }
            return initData;
        }

        public void InitEnd(InitData initData)
        {
            initData.EndTime = Stopwatch.GetTimestamp();
            m_initDataList.Add(initData);
            m_indentLevel--;
        }

        public void Show()
        {
            // Max throws when nothing has been recorded, so at least one step must have ended
            // before Show is called.
            var maxWidth = m_initDataList.Max(initData => initData.Name.Length);

            Console.WriteLine("Init Times:");
            foreach (var data in m_initDataList)
            {
                data.Show(maxWidth);
            }
        }
    }
}
