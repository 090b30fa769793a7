/*
 * Tests PriroraApp's staged init: sections of named elements run in order while sharing one set of
 * init parameters, and each section's final element runs even when an earlier element throws.
 * OrderRecordingApp builds a Begin section and a Main section whose elements log to Ran, so each
 * test compares that log with the expected order. The other tests use the built-in order, a lone
 * InitSection, and InitParameters' typed lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PRIRORA.TalbeVik;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// A PriroraApp whose init order is a test section instead of the built-in PriroraApp.Begin
    /// (which starts telnet and severity logging).
    /// </summary>
    internal sealed class OrderRecordingApp : PriroraApp
    {
        public readonly List<string> Ran = new List<string>();
        /// <summary>
        /// When null, D reads Test.FromB and logs it; otherwise D throws this before logging, so
        /// Ran ends at Begin's Final.
        /// </summary>
        private readonly Exception m_failure;

        public OrderRecordingApp(Exception failure = null)
        {
            m_failure = failure;
        }

        public InitSection MainSection => TopLevelInitSection.GetInitSection("Test.Main");

        /// <summary>
        /// Added before the order is built, so element B finds "hello" under Test.Greeting.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            InitParameters.AddParameter("Test.Greeting", "hello");
        }

        protected override void ConfigureInitOrder()
        {
            var begin = new InitSection("Test.Begin");
            begin.AddLast(CreateInitElement("A", p => Ran.Add("A")));
            begin.AddLast(CreateInitElement("C", p => Ran.Add("C")));
            // Inserted by name between A and C, as derived apps place their own steps.
            begin.AddBefore("C", CreateInitElement("B", p =>
            {
                p.TryGetParameter("Test.Greeting", out string greeting);
                Ran.Add("B:" + greeting);
                // Written here and read by D in the Main section, which shows the parameters are
                // carried from one section to the next.
                p.AddParameter("Test.FromB", 42);
            }));
            // A final element runs after A, B and C, before any element of a later section.
            begin.AddFinal(CreateInitElement("Final", p => Ran.Add("Final")));
            TopLevelInitSection.AddLast(begin);

            var main = new InitSection("Test.Main");
            main.AddLast(CreateInitElement("D", p =>
            {
                if (m_failure != null)
                {
                    throw m_failure;
                }
                p.TryGetParameter("Test.FromB", out int fromB);
                Ran.Add("D:" + fromB);
            }));
            main.AddLast(CreateInitElement("E", p => Ran.Add("E")));
            // Main is placed after Begin, so Begin's Final logs before D.
            TopLevelInitSection.AddAfter(begin, main);
        }
    }

    /// <summary> The built-in init order, as PriroraApp configures it. </summary>
    internal sealed class BuiltInOrderApp : PriroraApp
    {
    }

    public class AppInitTests
    {
        [Fact]
        public void PerformInit_BuiltInBeginSectionRefusesToStartWithoutATelnetPort()
        {
            // The steps before it set the culture for the whole process; it is put back afterwards.
            var defaultCulture = CultureInfo.DefaultThreadCurrentCulture;
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // The built-in Begin section has no Telnet port parameter, so it throws; the
                // culture check below shows the culture steps ran before the Telnet step.
                var ex = Assert.Throws<InvalidOperationException>(() => new BuiltInOrderApp().PerformInit());

                Assert.Equal("InitTelnetAndSeverity.TelnetPort must be specified.", ex.Message);
                Assert.Equal("en-GB", CultureInfo.CurrentCulture.Name);
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = defaultCulture;
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PerformInit_RunsTheSectionsElementsInOrderSharingTheParameters()
        {
            var app = new OrderRecordingApp();

            app.PerformInit();

            // Trace: A; B reads "hello" and stores 42; C; Begin's Final; D reads 42; then E.
            Assert.Equal(new[] { "A", "B:hello", "C", "Final", "D:42", "E" }, app.Ran);
        }

        [Fact]
        public void PerformInit_FailingElementStopsTheInitWithItsExceptionAfterTheFinalStep()
        {
            var failure = new InvalidOperationException("D failed");
            var app = new OrderRecordingApp(failure);

            var thrown = Assert.Throws<InvalidOperationException>(() => app.PerformInit());

            // The element's own exception comes through as the same instance, not wrapped.
            Assert.Same(failure, thrown);
            // Begin ran completely, Final included, before D failed; E never ran.
            Assert.Equal(new[] { "A", "B:hello", "C", "Final" }, app.Ran);
        }

        [Fact]
        public void InitSection_FinalStepRunsWhenAnEarlierStepThrows()
        {
            var ran = new List<string>();
            var timer = new InitTimer();
            var trace = new PRIRORA.Severity.SeverityTraceSource("AppInitTests");
            var section = new InitSection("Failing");
            section.AddLast(new InitElement(trace, timer, "Throws", p => throw new TimeoutException()));
            section.AddLast(new InitElement(trace, timer, "Skipped", p => ran.Add("Skipped")));
            section.AddFinal(new InitElement(trace, timer, "Final", p => ran.Add("Final")));

            // The first element throws, so Skipped never runs and only Final adds to the list.
            Assert.Throws<TimeoutException>(() => section.PerformInit(new InitParameters()));
            Assert.Equal(new[] { "Final" }, ran);
        }

        [Fact]
        public void TryGetParameter_OfAnotherTypeNamesTheParameterAndBothTypes()
        {
            var parameters = new InitParameters();
            parameters.AddParameter("InitTelnetAndSeverity.TelnetPort", "2323");

            // The value is stored as a string, so asking for an int throws instead of converting.
            var ex = Assert.Throws<InvalidCastException>(() => parameters.TryGetParameter("InitTelnetAndSeverity.TelnetPort", out int _));

            Assert.Contains("InitTelnetAndSeverity.TelnetPort", ex.Message);
            Assert.Contains("System.String", ex.Message);
            Assert.Contains("System.Int32", ex.Message);
            // A missing name returns false and leaves the out value at its default, 0.
            Assert.False(parameters.TryGetParameter("Missing", out int missing));
            Assert.Equal(0, missing);
        }
    }
}
