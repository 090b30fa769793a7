/*
 * Runs one named initialisation delegate as a step. It logs the name and times the call through
 * InitTimer.Init. When the delegate throws, it asserts and rethrows so the enclosing section sees
 * the failure.
 */
using System;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public class InitElement : IPerformsInit
    {
        SeverityTraceSource InitTrace { get; }
        InitTimer InitTimer { get; }
        public string Name { get; }
        InitElementImpl Impl { get; }

        public InitElement(SeverityTraceSource initTrace, InitTimer timer, string name, InitElementImpl impl)
        {
            InitTrace = initTrace;
            InitTimer = timer;
            Name = name;
            Impl = impl;
        }

        public void PerformInit(InitParameters parameters)
        {
            try
            {
                InitTrace.TraceInformation(Name);
                // InitTimer.Init records the end only after the delegate returns, so a step that
                // throws leaves no timing entry.
                InitTimer.Init(Name, () => Impl(parameters));
            }
            catch (Exception e)
            {
                PriroraAssert.Assert(false, $"InitElement '{Name}': Initialisation failed with {e}");
                // ReSharper disable once RedundantCatchClause - it's not redundant because it allows us to put a debug breakpoint in the catch
                throw;
            }
        }

        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            // Writes one line per step, indented by the prefix that the enclosing section passes.
            stringBuilder.Append(prefix).AppendLine(Name);
        }
    }
}
