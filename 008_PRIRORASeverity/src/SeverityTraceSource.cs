/*
 * Extends TraceSource with a default Error level, registration with SeveritySetter.Instance, and
 * three lifecycle writers. Begin, StatupComplete and End each build a "time | Information | name |
 * text" line and write it straight to every listener with a flush. Begin also calls
 * DumpEarlyTraceInfo on the setter, after its own line has been written. The two-argument
 * TraceEvent overloads fix the event id at 0.
 */
using System.Diagnostics;

namespace PRIRORA.Severity
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming", ApplyToMembers = false)]
    public class SeverityTraceSource : TraceSource
    {
        protected const SourceLevels DefaultSourceLevel = SourceLevels.Error;

        public SeverityTraceSource( string name )
          : base( name, DefaultSourceLevel )
        {
            SeveritySetter.Instance.Add( this );
        }

        public SeverityTraceSource( string name, SourceLevels defaultLevel )
          : base( name, defaultLevel )
        {
            SeveritySetter.Instance.Add( this );
        }

        /// <summary>
        /// With addToSeveritySetter false the source is not handed to SeveritySetter.Instance;
        /// CreateSeveritySetterTrace relies on this for its Information-level source named
        /// SeveritySetter.
        /// </summary>
        public SeverityTraceSource( string name, SourceLevels defaultLevel, bool addToSeveritySetter )
          : base( name, defaultLevel )
        {
            if ( addToSeveritySetter )
                SeveritySetter.Instance.Add( this );

        }


       internal static SeverityTraceSource CreateSeveritySetterTrace()
        {
            return new SeverityTraceSource( "SeveritySetter", SourceLevels.Information, false );
        }


        public new void Begin( string systemInformationString )
        {
            var builder = new System.Text.StringBuilder( SeverityTimeFormatter.FormatTime( System.DateTime.Now ) );
            builder.Append( " | Information | " ).Append( Name ).Append( " | " ).Append( systemInformationString );
            // Writing to listeners directly rather than through TraceEvent skips the source switch
            // and listener filters, so this line appears even at the default Error level.
            foreach ( TraceListener listener in Listeners )
            {
                listener.WriteLine( builder.ToString() );
                listener.Flush();
            }
            SeveritySetter.Instance.DumpEarlyTraceInfo();
        }

        public void StatupComplete( System.DateTime start )
        {
            System.DateTime end = System.DateTime.Now;
            System.TimeSpan diff = end - start;
            // The span is shown as minutes, seconds and tenths, so 83.4 s gives 01:23.4;
            // working-set bytes are appended through ToPrefixedBytes with the pattern 0.###.
            string message = SeverityTimeFormatter.FormatTime( end ) + " | Information | " + Name + " | " +
                             string.Format( "System Startup Complete. Startup took {0:mm\\:ss\\.f}. Physical memory used ", diff )
                             + PRIRORA.UtilsLib.MetricUnitsHelper.ToPrefixedBytes( Process.GetCurrentProcess().WorkingSet64, "0.###" );
            foreach ( TraceListener listener in this.Listeners )
            {
                listener.WriteLine( message );
                listener.Flush();
            }
        }


        public new void End()
        {
            string message = SeverityTimeFormatter.FormatTime( System.DateTime.Now ) + " | Information | " + Name + " | System shut down.";
            foreach ( TraceListener listener in this.Listeners )
            {
                listener.WriteLine( message );
                listener.Flush();
            }
        }

        /// <summary>
        /// Calls vanish from builds without TRACE; as a new method it is reached only through a
        /// SeverityTraceSource-typed reference, not a TraceSource one.
        /// </summary>
        [Conditional("TRACE")]
        public new void TraceEvent(TraceEventType eventType, string message)
        {
            base.TraceEvent( eventType, 0, message );
        }

        [Conditional("TRACE")]
        public new void TraceEvent(TraceEventType eventType, string format, params object[] args)
        {
            base.TraceEvent( eventType, 0, format, args );
        }
    }
}
