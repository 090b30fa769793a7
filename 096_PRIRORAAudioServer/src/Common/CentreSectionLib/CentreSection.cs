using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.Common.CentreSectionLib
{
    /// <summary>
    /// A product's centre section (the controls that belong to the unit rather than to a path).
    /// It is set up in two steps: early init, before the paths exist, and post-path init, once they
    /// do. Early init first makes the section's early access wrapper, through which other code may
    /// reach the section before it is complete.
    /// </summary>
    public abstract class CentreSection
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CentreSection", SourceLevels.Information);

        public AssignerRegularity Regularity { get; }

        public int Regular { get; }

        /// <summary>
        /// Made by early init; null before it.
        /// </summary>
        public EarlyAccessWrapper EarlyAccess { get; private set; }

        protected CentreSection(AssignerRegularity regularity, int regular)
        {
            Regularity = regularity;
            Regular = regular;
        }

        public void PerformEarlyInit()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} early init", this);
            EarlyAccess = CreateEarlyAccessWrapper();
            EarlyInit();
        }

        public void PerformPostPathInit()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} post-path init", this);
            PostPathInit();
        }

        protected virtual EarlyAccessWrapper CreateEarlyAccessWrapper() => new EarlyAccessWrapper(this);

        /// <summary>
        /// Makes what does not need paths.
        /// </summary>
        protected virtual void EarlyInit()
        {
        }

        /// <summary>
        /// Makes what needs the paths.
        /// </summary>
        protected virtual void PostPathInit()
        {
        }

        public override string ToString() => $"{GetType().Name} {Regularity} {Regular}";

        /// <summary>
        /// Gives other code the centre section before its init is complete.
        /// </summary>
        public class EarlyAccessWrapper
        {
            protected CentreSection WrappedCentreSection { get; }

            public EarlyAccessWrapper(CentreSection centreSection)
            {
                WrappedCentreSection = centreSection;
            }
        }
    }
}
