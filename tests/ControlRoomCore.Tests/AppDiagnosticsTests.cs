/*
 * Tests for the diagnostics helpers: the export report, the garbage test, the throttled trace
 * source, the severity file listener and the ProcessUtil terminal command. Most of them capture
 * what the code writes, either through callbacks into lists or by swapping Console.Out with
 * CaptureConsole, and then check its order or count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.Diagnostics;
using PRIRORA.GarvaNia;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Xunit;

namespace ControlRoomCore.Tests
{
    public class AppDiagnosticsTests
    {
        [Fact]
        public void ExportReport_WritesEverySectionInOrderAndWaitsForOutputAfterEach()
        {
            // Section actions and the wait action all write to one list, so the order of their
            // calls can be checked.
            var happened = new List<string>();
            var report = new ExportReport();
            report.RegisterInfoAction("First", () => happened.Add("First"));
            report.RegisterInfoAction("Broken", () => throw new InvalidOperationException("broken dump"));
            report.RegisterInfoAction("Last", () => happened.Add("Last"));
            report.RegisterWaitForOutputAction(() => happened.Add("wait"));

            var output = CaptureConsole(report.CallInfoActions);

            // The throwing Broken section still gets its wait call, and Last still runs after it.
            Assert.Equal(new[] { "First", "wait", "wait", "Last", "wait" }, happened);
            Assert.True(output.IndexOf("==== Export Report: First ====", StringComparison.Ordinal) < output.IndexOf("==== Export Report: Last ====", StringComparison.Ordinal));
        }

        [Fact]
        public void GarbageTest_ReportsMemoryAboveTheMaximumOnceUntilBackToNormal()
        {
            var messages = new List<string>();
            EventHandler<GarbageTestEventArgs> handler = (sender, e) => messages.Add(e.Message);
            // The callback is static, so the finally below removes the handler to keep other tests
            // from adding to this list.
            GarbageTest.GarbageTestMessageCallback += handler;
            try
            {
                // The other thresholds are set to long.MaxValue so that only the maximum of 1000
                // and the normal level of 500 come into play.
                var garbageTest = new GarbageTest(maximumMemoryUse: 1000, highMemoryUse: long.MaxValue, normalMemoryUse: 500, physicalMemoryTraceDelta: long.MaxValue, gcMemoryTraceDelta: long.MaxValue);

                garbageTest.Check(2000, 0);
                garbageTest.Check(3000, 0);
                // 800 is below the maximum but still above 500, so the state does not count as
                // back to normal.
                garbageTest.Check(800, 0);
                garbageTest.Check(2000, 0);
                garbageTest.Check(400, 0);
                garbageTest.Check(2500, 0);

                // Two messages are expected: one at the first 2000, and one at 2500 after 400
                // falls below normal.
                Assert.Equal(2, messages.Count);
                Assert.Contains("above the maximum", messages[0]);
            }
            finally
            {
                GarbageTest.GarbageTestMessageCallback -= handler;
            }
        }

        [Fact]
        public void ThrottledSeverityTraceSource_IdLessEventsAreThrottledAsEventIdZero()
        {
            var trace = new ThrottledSeverityTraceSource("AppDiagnosticsTests.Throttled", SourceLevels.All, new MaxCountThrottler(2));
            var writer = new StringWriter();
            trace.Listeners.Add(new TextWriterTraceListener(writer));

            for (int i = 0; i < 5; i++)
            {
                trace.TraceEvent(TraceEventType.Warning, "repeated");
            }
            trace.Flush();

            // Splitting on "repeated" gives one more piece than there are occurrences, so 5 events
            // throttled to 2 leave 3 pieces.
            Assert.Equal(2, writer.ToString().Split("repeated").Length - 1);
        }

        [Fact]
        public void SeverityFileTraceListener_AddsToALogFileThatExistsAfterItsContent()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The earlier line is longer than "new", so writing from the start of the file would
            // leave its tail behind and fail the comparison.
            File.WriteAllText(path, "an earlier line that is longer\n");
            try
            {
                var listener = new SeverityFileTraceListener(path);
                listener.WriteLine("new");
                listener.Close();

                Assert.Equal("an earlier line that is longer\nnew" + Environment.NewLine, File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ProcessUtilCommand_ShowsTheUtilsLibProcessProperties()
        {
            Interp.Instance.AddCmd(new ShowProcessUtilPropertiesCommand().Cmd);

            var output = CaptureConsole(() =>
            {
                Interp.Instance.Execute("/");
                Interp.Instance.Execute("ProcessUtil");
            });

            // These values are the ones the command shows in the test run.
            Assert.Contains("BuildType: [Retail]", output);
            Assert.Contains("IsInDevelopmentMode: [False]", output);
        }

        internal static string CaptureConsole(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                // Console.Out is shared by the whole process, so it is restored even when the
                // action throws.
                Console.SetOut(previous);
            }
            return writer.ToString();
        }
    }
}
