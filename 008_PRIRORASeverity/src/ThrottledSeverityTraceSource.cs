/*
 * Puts per-event-id throttling in front of the TraceSource write methods. A dictionary maps an
 * event id to an IThrottles; id 0 always gets one at construction, an ExpBackoffThrottler when
 * none is passed. Each hidden write method asks ShouldTrace first and forwards to the base only
 * when the id has no throttler or its throttler declines to throttle. Overloads without an id, and
 * TraceInformation, use id 0. SetThrottler and ResetThrottlerState let callers change or restart
 * the throttler for any id.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.Severity
{
    public class ThrottledSeverityTraceSource : SeverityTraceSource
    {
        /// <summary>
        /// Event id to throttler; ids not present here are never throttled.
        /// </summary>
        private readonly Dictionary<int, IThrottles> m_throttlers = new Dictionary<int, IThrottles>();

        public ThrottledSeverityTraceSource( string name, IThrottles throttler = null ) : base( name )
        {
            SetThrottler( 0, throttler ?? new ExpBackoffThrottler() );
        }

        public ThrottledSeverityTraceSource( string name, SourceLevels defaultLevel, IThrottles throttler = null )
          : base( name, defaultLevel )
        {
            SetThrottler( 0, throttler ?? new ExpBackoffThrottler() );
        }


        /// <summary>
        /// Replaces any throttler already stored for the id, including the default one at id 0.
        /// </summary>
        public void SetThrottler( int id, IThrottles throttler )
        {
            m_throttlers[ id ] = throttler;
        }

        /// <summary>
        /// An id with no throttler is ignored rather than raising.
        /// </summary>
        public void ResetThrottlerState( int id )
        {
            if ( m_throttlers.TryGetValue( id, out var throttler ) )
            {
                throttler.ResetState();
            }
        }

        #region TraceSource implementation

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceEvent( TraceEventType eventType, int id )
        {
            // These methods hide rather than override, so a call made through a
            // SeverityTraceSource or TraceSource reference skips the throttle check entirely.
            if ( ShouldTrace( id ) )
            {
                base.TraceEvent( eventType, id );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceEvent( TraceEventType eventType, int id, string message )
        {
            if ( ShouldTrace( id ) )
            {
                base.TraceEvent( eventType, id, message );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceEvent( TraceEventType eventType, int id, string format, params object[] args )
        {
            if ( ShouldTrace( id ) )
            {
                base.TraceEvent( eventType, id, format, args );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceEvent( TraceEventType eventType, string message )
        {
            // Routes through the id overload with id 0 so the default throttler applies, instead
            // of the SeverityTraceSource version, which would skip it.
            TraceEvent( eventType, 0, message );
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceEvent( TraceEventType eventType, string format, params object[] args )
        {
            TraceEvent( eventType, 0, format, args );
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceData( TraceEventType eventType, int id, object data )
        {
            if ( ShouldTrace( id ) )
            {
                base.TraceData( eventType, id, data );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceData( TraceEventType eventType, int id, params object[] data )
        {
            if ( ShouldTrace( id ) )
            {
                base.TraceData( eventType, id, data );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceInformation( string message )
        {
            // TraceInformation carries no id, so the id-0 throttler decides.
            if ( ShouldTrace( 0 ) )
            {
                base.TraceInformation( message );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceInformation( string format, params object[] args )
        {
            if ( ShouldTrace( 0 ) )
            {
                base.TraceInformation( format, args );
            }
        }

        /// <inheritdoc/>
        [Conditional( "TRACE" )]
        public new void TraceTransfer( int id, string message, System.Guid relatedActivityId )
        {
            if ( ShouldTrace( id ) )
            {
                base.TraceTransfer( id, message, relatedActivityId );
            }
        }

        #endregion

        private bool ShouldTrace( int id )
        {
            // ShouldThrottle runs before the base switch and filter checks, so events the level
            // would drop still reach the throttler; with only id 0 registered, an event with id 7
            // passes unchecked.
            return !m_throttlers.TryGetValue( id, out var throttler ) || !throttler.ShouldThrottle();
        }
    }
}
