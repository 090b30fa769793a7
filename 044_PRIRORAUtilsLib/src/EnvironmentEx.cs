using System;
using System.Threading;


namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// <see cref="Environment"/> based helper methods.
    /// </summary>
    public static class EnvironmentEx
    {
        private static readonly Timer s_timer;
        private static readonly object s_lock = new object();
        private static uint s_lastTickCount;
        private static ulong s_tickOffset;

        static EnvironmentEx()
        {
            // Reading the count every 7 days ensures each wrap of the 32-bit tick count (about
            // 49.7 days) is observed before another could pass unseen. The timer is kept in a
            // static field so it stays alive.
            s_timer = new Timer( state => { _ = TickCount64; } , null , TimeSpan.FromDays( 7 ) , TimeSpan.FromDays( 7 ) );
            // Starts the count at a random multiple of 2^32 (0 to 99), so only differences between
            // values from the same process are meaningful.
            s_tickOffset = (ulong)new Random().Next( 0 , 100 ) << 32;
        }

        public static ulong TickCount64
        {
            get
            {
                unchecked
                {
                    // The compare and update of the last tick and the offset must happen together,
                    // so that concurrent callers cannot each add the offset.
                    lock ( s_lock )
                    {
                        // The uint cast lets the negative half of Environment.TickCount continue
                        // upward instead of going below zero.
                        uint tick = (uint)Environment.TickCount;
                        if ( tick < s_lastTickCount )
                        {
                            // 1<<32 ticks is ~50 days. To avoid losing the upper part of the tick count,
                            // we keep an offset that is be added to the result from Environment.TickCount.
                            // Since we only expect a single wrap around we can just add a 4 billion to the offset.
                            s_tickOffset += UInt32.MaxValue + 1ul;
                        }
                        s_lastTickCount = tick;
                        return s_tickOffset + tick;
                    }
                }
            }
        }
    }
}
