/*
 * Shared network limits: both byte-size caps equal int.MaxValue and the default timeout is 60
 * seconds. The receive maximum of 24 days 20:31:23 is int.MaxValue milliseconds truncated to whole
 * seconds.
 */
using System;

namespace PRIRORA.NetworkUtils
{
    public static class NetworkConstants
    {
        public const int MaxBufferSizeBytes = 2147483647;
        public const int MaxSendReceiveMessageSizeBytes = 2147483647;

        public const double DefaultTimeoutSeconds = 60.0;

        public static readonly TimeSpan DefaultTimeSpan = TimeSpan.FromSeconds(DefaultTimeoutSeconds);

        // De facto max
        public static readonly TimeSpan ReceiveMaxTimeSpan = new TimeSpan(24, 20, 31, 23);
    }
}
