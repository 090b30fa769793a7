/*
 * Splits a frame count at a given CFrameRate into hours, minutes, seconds and frames, then formats
 * the result or converts it to milliseconds. For drop-frame rates the constructor first adds back
 * the frame numbers that drop frame skips, so that the plain division by the rate that follows
 * lands on the displayed timecode digits.
 */
using System.Globalization;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    [DataContract]
    [ProtoContract]
    public class TimeFromTimecode
    {
        [DataMember][ProtoMember(1)]
        private readonly byte m_hours;
        [DataMember][ProtoMember(2)]
        private readonly byte m_minutes;
        [DataMember][ProtoMember(3)]
        private readonly byte m_seconds;
        [DataMember][ProtoMember(4)]
        private readonly byte m_frames;
        [DataMember][ProtoMember(5)]
        private readonly CFrameRate m_frameRate;

        public TimeFromTimecode(CFrameRate frameRate, Timecode timecode)
            : this(frameRate, timecode.FrameNumber)
        { }

        /// <summary>
        /// frameRate must not be null; it is dereferenced here and kept for ToMilliseconds and
        /// ToString.
        /// </summary>
        public TimeFromTimecode(CFrameRate frameRate, int frameNumber)
        {
            m_frameRate = frameRate;

            if (m_frameRate.IsDropFrame)
            {
                int drop = m_frameRate.DropFramesPerMin;
                int framesPerMin = m_frameRate.FrameRate*60 - drop;
                int framesPerTenMins = framesPerMin*10 + drop;
                int tens = frameNumber/framesPerTenMins;
                int remainder = frameNumber%framesPerTenMins;
                // Worked 30 DF case: drop is 2, framesPerMin 1798 and framesPerTenMins 17982.
                // Frame 1800 gives tens 0 and remainder 1800 > 2, so 2*((1800-2)/1798) = 2 is
                // added and 1802 reads 00:01:00;02. Frame 17982 gives tens 1 and remainder 0, so
                // 18 is added and 18000 reads 00:10:00;00.
                frameNumber += (remainder > drop ? drop*9*tens + drop*((remainder - drop)/framesPerMin) : drop*9*tens);
            }
            m_frames = (byte)(frameNumber % m_frameRate.FrameRate);
            var totalSeconds = frameNumber / m_frameRate.FrameRate;
            m_seconds = (byte)(totalSeconds % 60);
            // Minutes past 59 carry into hours, and hours are not wrapped at 24.
            var totalMinutes = frameNumber / m_frameRate.FrameRate / 60;
            m_minutes = (byte)(totalMinutes % 60);
            m_hours = (byte)(totalMinutes / 60);
        }

        public TimeFromTimecode()
        {
        }

        public byte Hours
        {
            get { return m_hours; }
        }

        public byte Minutes
        {
            get { return m_minutes; }
        }

        public byte Seconds
        {
            get { return m_seconds; }
        }

        public byte Frames
        {
            get { return m_frames; }
        }

        /// <summary>
        /// Frames use whole milliseconds per frame: 1000/30 = 33, so 15 frames at 30 fps add 495
        /// ms, and the 1.001 drop-frame factor is not applied.
        /// </summary>
        public int ToMilliseconds()
        {
            return Hours*1000*60*60 +
                   Minutes*1000*60 +
                   Seconds*1000 +
                   Frames*(1000/m_frameRate.FrameRate);
        }

        /// <summary>
        /// Drop frame puts ';' before the frames, as in 00:01:00;02; other rates use ':'.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}{3}{4}",
                                 Hours.ToString("D2", CultureInfo.InvariantCulture),
                                 Minutes.ToString("D2", CultureInfo.InvariantCulture),
                                 Seconds.ToString("D2", CultureInfo.InvariantCulture),
                                 m_frameRate.IsDropFrame ? ";" : ":",
                                 Frames.ToString("D2", CultureInfo.InvariantCulture));
        }
    }
}
