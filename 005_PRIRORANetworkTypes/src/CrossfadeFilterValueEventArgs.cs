using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Used to instruct the core to update details of one item in the Core's Crossfade Filter table.
    /// There is be one crossfade filter for each (AssignerRegulatory + Section + Regular) tuple.
    /// Each crossfade filter comprises the following parameters:
    /// 1) Start Time - This accepts lower increments of time: deciseconds, centiseconds, and milliseconds
    /// 2) Duration - This accepts the same precision as (1)
    /// 3) Switch At - This has the same limits as (1) and (2)
    /// 
    /// For each regular, an audible glitch will occur if both the start time and the end time occurs
    /// AFTER both the old and new parameters were changed respectively. Let Max(old parameter) be the greater
    /// of (StartTime + Duration) or (Switch At) for the older value pair. Same applies for the new value pair.
    /// A glitch will be heard if SetCrossfadeFilterValueEventArgs occurs after both 
    /// Max(old parameter) AND Max(new parameter). This is because changing of the crossfade parameters doesn't take
    /// effect immediately. The time of completion (i.e. Max(parameter)) must be accounted for.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class SetCrossfadeFilterValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private CrossfadeSettings m_settings;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        private FilterUpdateItem m_updateItem;
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        private FilterUpdateMode m_updateMode;

        public CrossfadeSettings Settings => m_settings;
        public FilterUpdateItem UpdateItem => m_updateItem;
        public FilterUpdateMode UpdateMode => m_updateMode;

        public SetCrossfadeFilterValueEventArgs(FilterUpdateItem updateItem, CrossfadeSettings settings, FilterUpdateMode updateMode)
        {
            m_updateItem = updateItem;
            m_settings = settings;
            m_updateMode = updateMode;
        }

        public SetCrossfadeFilterValueEventArgs() {}

        public override string ToString()
        {
            return base.ToString() + $" UpdateItem:{m_updateItem} Settings:{m_settings}UpdateMode:{m_updateMode}";
        }
    }

    /// <summary>
    /// See SetCrossfadeFilterValueEventArgs; there are 3 crossfade parameters for each (AssignerRegulatory + Section + Regular) combination.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public struct CrossfadeSettings
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private double m_startTime;
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        private double m_duration;
        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        private double m_switchAt;

        public double StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        public double Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }

        public double SwitchAt
        {
            get { return m_switchAt; }
            set { m_switchAt = value; }
        }

        /// <summary>
        /// This is the moment the crossfade is complete, the later of StartTime+Duration and
        /// SwitchAt. Example: start 0.1, duration 0.5, switch 0.4 gives 0.6.
        /// </summary>
        public double GetMaxCrossfadeTime()
        {
            if (m_startTime + m_duration > m_switchAt)
            {
                return m_startTime + m_duration;
            }
            return m_switchAt;
        }

        public override string ToString() =>
            "Start " + m_startTime + " Duration " + m_duration + " Switch@ " + m_switchAt;
    }

    /// <summary>
    /// See SetCrossfadeFilterValueEventArgs; there are 3 crossfade parameters for each (AssignerRegulatory + Section + Regular) combination.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class CrossfadeFilterValueEventArgs : ValueEventArgs
    {
        private CrossfadeFilterValueEventArgs()
        {
            m_settings = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>>();
        }

        /// <summary>
        /// The nested dictionaries are stored as given, not copied, so the caller's later changes
        /// show up in this message.
        /// </summary>
        public CrossfadeFilterValueEventArgs(
            Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> settings,
            int? uniqueId = null, bool refreshDataTable = false)
        {
            m_settings = settings;
            m_uniqueId = uniqueId;
            m_refreshDataTable = refreshDataTable;
        }

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> Settings => m_settings;

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private int? m_uniqueId;
        public int? UniqueId
        {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, CrossfadeSettings>>> m_settings;

        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        private bool m_refreshDataTable;
        public bool RefreshDataTable => m_refreshDataTable;
    }

    /// <summary>
    /// A compact form that stores whole centiseconds in shorts. Setting a time in seconds truncates
    /// anything below 0.01 s, and values above 327.67 s overflow.
    /// </summary>
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class SlimlineCrossfadeSettings : ICloneable
    {
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private short m_startTimeCentiseconds;

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        private short m_durationCentiseconds;

        [DataMember]
        [ProtoBuf.ProtoMember(3)]
        private short m_switchAtCentiseconds;

        public const double DefaultStartTimeSeconds = 0;
        public const double DefaultDurationSeconds = 0;
        public const double DefaultSwitchAtSeconds = 0;

        private const short DefaultStartTimeCentiseconds = 0;
        private const short DefaultDurationCentiseconds = 0;
        private const short DefaultSwitchAtCentiseconds = 0;

        public const short DefaultStartTimeMilliseconds = 0;
        public const short DefaultDurationMilliseconds = 0;
        public const short DefaultSwitchAtMilliseconds = 0;

        public SlimlineCrossfadeSettings() { }

        public SlimlineCrossfadeSettings(CrossfadeSettings crossfadeSettings)
        {
            StartTimeSeconds = crossfadeSettings.StartTime;
            DurationSeconds = crossfadeSettings.Duration;
            SwitchAtSeconds = crossfadeSettings.SwitchAt;
        }

        /// <summary>
        /// Worked out in int, as the stored range of centiseconds reaches past a short's milliseconds.
        /// </summary>
        public int StartTimeMilliseconds => m_startTimeCentiseconds*10;

        public int DurationMilliseconds => m_durationCentiseconds*10;

        public int SwitchAtMilliseconds => m_switchAtCentiseconds*10;

        public double StartTimeSeconds
        {
            get => (double)m_startTimeCentiseconds / 100;
            // The cast truncates toward zero. Example: 0.257 s is stored as 25 cs, which reads
            // back as 0.25 s and 250 ms.
            set => m_startTimeCentiseconds = (short) (value*100.0);
        }

        public double DurationSeconds
        {
            get => (double)m_durationCentiseconds / 100;
            set => m_durationCentiseconds = (short)(value * 100.0);
        }

        public double SwitchAtSeconds
        {
            get => (double)m_switchAtCentiseconds / 100;
            set => m_switchAtCentiseconds = (short)(value * 100.0);
        }

        public virtual object Clone() => MemberwiseClone();

        public int GetMaxCrossfadeTimeMilliseconds()
        {
            // The sum is worked out in int and returned as int.
            if (m_startTimeCentiseconds + m_durationCentiseconds > m_switchAtCentiseconds)
            {
                return (m_startTimeCentiseconds + m_durationCentiseconds) * 10;
            }

            return m_switchAtCentiseconds*10;
        }

        public bool ContainsDefaultValues => m_startTimeCentiseconds == DefaultStartTimeCentiseconds &&
                                             m_durationCentiseconds == DefaultDurationCentiseconds &&
                                             m_switchAtCentiseconds == DefaultSwitchAtCentiseconds;

        /// <summary>
        /// This compares values only. A null argument never matches.
        /// </summary>
        public bool FilterValuesMatch(SlimlineCrossfadeSettings other)
        {
            if (other == null) return false;

            return (m_durationCentiseconds == other.m_durationCentiseconds) && (m_startTimeCentiseconds == other.m_startTimeCentiseconds) &&
                   (m_switchAtCentiseconds == other.m_switchAtCentiseconds);
        }

        public override string ToString()
        {
            return "Start:" + m_startTimeCentiseconds + "cs Duration:" + m_durationCentiseconds + "cs Switch@:" +
                   m_switchAtCentiseconds + "cs";
        }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class SlimlineCrossfadeFilterValueEventArgs : ValueEventArgs
    {
        private SlimlineCrossfadeFilterValueEventArgs()
        {
            m_settings = new Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>>();
        }

        public SlimlineCrossfadeFilterValueEventArgs(
            Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>> settings)
        {
            m_settings = settings;
        }

        public Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>> Settings => m_settings;

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        private Dictionary<AssignerRegularity, Dictionary<AutoSection, Dictionary<int, SlimlineCrossfadeSettings>>> m_settings;
    }
}
