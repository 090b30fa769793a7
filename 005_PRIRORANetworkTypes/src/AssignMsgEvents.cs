/*
 * Defines serializable value payloads for events, marked for both DataContract and protobuf-net: a
 * wrapped message value, name values with an edit status, long and short name display values with
 * a channel-name subclass, long-name set values, and a list of output actions for a cue. A helper
 * converts status message durations to seconds, logging a warning and falling back to the Standard
 * duration for any value not in its table. NameValueEventArgs compares and hashes by edit status,
 * and by name only when the status is not Default, so that equal objects always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;


namespace PRIRORA.NetworkTypes
{
    using StatusMessageDuration = MsgAssignerArgs.StatusMessageDuration;
    using static MsgAssignerArgs.StatusMessageDuration;

    public static class StatusMessageDurationHelper
    {
        /// <summary>
        /// Looks the value up in the table, so Short gives 5 and Long gives 25. A value not in the
        /// table is traced as a warning and then resolved through
        /// GetDefaultMessgeDurationInSeconds, which calls back into this method with Standard.
        /// Standard must therefore stay in the table, or the fallback would keep calling itself.
        /// </summary>
        public static int GetDurationInSeconds(this StatusMessageDuration duration)
        {
            if(s_durationMap.TryGetValue(duration, out int durationInSeconds))
            {
                return durationInSeconds;
            }
            else
            {
                ((TraceSource)s_trace).TraceEvent(TraceEventType.Warning, 0, "Could not find StatusMessageDuration {0}", duration);
                return GetDefaultMessgeDurationInSeconds();
            }
        }

        public static int GetDefaultMessgeDurationInSeconds()
        {
            return GetDurationInSeconds(Standard);
        }

        /// <summary>
        /// Traces at Warning level; the missing-table-entry message is the only thing written to
        /// it.
        /// </summary>
        private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource(nameof(StatusMessageDurationHelper), SourceLevels.Warning);

        /// <summary>
        /// Durations are in seconds. Any enum member not listed here gets the Standard value of 15
        /// through the fallback.
        /// </summary>
        private static readonly Dictionary<StatusMessageDuration, int> s_durationMap = new Dictionary<StatusMessageDuration, int>
        {
            { Persistent,       0 },
            { Short,            5 },
            { Standard,         15 },
            { Long,             25 },
        };
    }

    /// <summary>
    /// Wraps another MsgEventArgs as a value. The private setter means only the constructor or a
    /// deserializer assigns MsgValue.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class MsgValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public MsgEventArgs MsgValue { get; private set; }

        public MsgValueEventArgs() {}

        public MsgValueEventArgs(MsgEventArgs msgValue)
        {
            MsgValue = msgValue;
        }
    }

    /// <summary>
    /// With only this private constructor, no code outside the class can create an instance.
    /// </summary>
    public class NameValuePrepareEventArgs : PrepareEventArgs
    {
        private NameValuePrepareEventArgs() {}
    }

    [DataContract]
    [ProtoContract]
    public class NameValueEventArgs : ValueEventArgs
    {
        // IMPORTANT:  These property names must match headers from the serial protocol document
        // IMPORTANT:  The base class constructor is being called, so there must two constrcutors, once for member initialization, and
        //             once for the protobuf-net deserializer to work properly

        // To get the display value, check LongNameEditStatus.  If it's set to Default or NoValue, just display the string. If it's UserDefned, then show with
        // quotes around the name
        [DataMember]
        [ProtoMember(1)]
        readonly NameEditStatus m_longNameEditStatus;

        public NameEditStatus LongNameEditStatus { get { return m_longNameEditStatus; } }

        // The string value used to give this NameValueArg an identifier string
        [DataMember]
        [ProtoMember(3)]
        readonly string m_longName = "";

        public string LongName { get { return m_longName; } }

        /// <summary>
        /// The runtime types must match exactly, so a derived instance never equals a base one. The
        /// status must match, and the names are compared ordinally only when the status is not
        /// Default. For example, two Default values named "A" and "B" are equal, but two
        /// non-Default values named "A" and "a" are not.
        /// </summary>
        public bool Equals(NameValueEventArgs other)
        {
            if (other == null)
                return false;

            if (other.GetType() != GetType())
                return false;

            bool bStatusEqual = m_longNameEditStatus == other.m_longNameEditStatus;
            bool bNameEqual = true;

            if (m_longNameEditStatus != NameEditStatus.Default)
                bNameEqual &= m_longName.Equals(other.m_longName, StringComparison.Ordinal);

            return bStatusEqual && bNameEqual;
        }

        /// <summary>
        /// The reference check is a shortcut. Any object that is not a NameValueEventArgs becomes
        /// null through the "as" cast and compares false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;

            return Equals(obj as NameValueEventArgs);
        }

        /// <summary>
        /// Mirrors Equals: the name is XORed in only for a non-Default status, so Default values
        /// that differ only in name produce the same hash, as they must.
        /// </summary>
        public override int GetHashCode()
        {
            int hash;
            hash = m_longNameEditStatus.GetHashCode();

            if (NameEditStatus.Default != m_longNameEditStatus)
                hash ^= m_longName.GetHashCode();

            return hash;
        }

        public NameValueEventArgs() {}

        /// <summary>
        /// Each optional argument replaces the matching field of nameToClone, and a null argument
        /// keeps the cloned value, so this overload cannot set the name to null. nameToClone is
        /// read only for the fields that were not supplied, so it may be null only when both a
        /// status and a name are given.
        /// </summary>
        public NameValueEventArgs(NameValueEventArgs nameToClone, NameEditStatus? longNameEditStatus = null, string longName = null)
        {
            m_longNameEditStatus = longNameEditStatus.HasValue ? longNameEditStatus.Value : nameToClone.m_longNameEditStatus;

            m_longName = longName ?? nameToClone.m_longName;
        }

        public NameValueEventArgs(NameEditStatus longNameEditStatus, string longName)
        {
            m_longNameEditStatus = longNameEditStatus;

            m_longName = longName;
        }

        /// <summary>
        /// Appends the long name line after the base class text.
        /// </summary>
        public override string ToString()
        {
            var sbOut = new StringBuilder(base.ToString());

            sbOut.Append(" \n");

            sbOut.Append("Long: Status=")
                .Append(m_longNameEditStatus)
                .Append(": \"")
                .Append(m_longName)
                .Append("\" \n");

            return sbOut.ToString();
        }

        /// <summary>
        /// Returns the stored long name without the quotes that the comment above describes for
        /// UserDefined names.
        /// </summary>
        public override string ToDisplayString()
        {
            return m_longName;
        }
    }

    /// <summary>
    /// Protobuf tag 100 identifies the ChannelNameOption subclass and must not collide with the
    /// member numbers 1 to 5 below.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(ChannelNameOptionDisplayValueEventArgs))]
    public class NameDisplayValueEventArgs : ValueEventArgs
    {
        // IMPORTANT:  These property names must match headers from the serial protocol document
        // IMPORTANT:  The base class constructor is being called, so there must two constrcutors, once for member initialization, and
        //             once for the protobuf-net deserializer to work properly

        // To get the display value, check LongNameEditStatus and/or ShortNameEditStatus.  If it's set to Default or NoValue, just display the string. If it's UserDefned, then show with
        // quotes around the name
        [DataMember]
        [ProtoMember(1)]
        readonly NameEditStatus m_longNameEditStatus;

        [DataMember]
        [ProtoMember(2)]
        readonly NameEditStatus m_shortNameEditStatus;

        public NameEditStatus LongNameEditStatus { get { return m_longNameEditStatus; } }
        /// <summary>
        /// Reports the short status stored in m_shortNameEditStatus; ToString shows this value too.
        /// </summary>
        public NameEditStatus ShortNameEditStatus { get { return m_shortNameEditStatus; } }

        // long and short names for this node.
        [DataMember]
        [ProtoMember(3)]
        readonly string m_longName = "";

        [DataMember]
        [ProtoMember(4)]
        readonly string m_shortName = "";

        public string LongName { get { return m_longName; } }
        public string ShortName { get { return m_shortName; } }

        [DataMember]
        [ProtoMember(5)]
        string m_formatCompString = "";

        /// <summary>
        /// The only settable field. It is serialized and shown by ToString, but no constructor sets
        /// it.
        /// </summary>
        public string FormatCompString { get { return m_formatCompString; } set { m_formatCompString = value; } }

        // Required by the protobuf-net based serialization
        public NameDisplayValueEventArgs() {}

        // Overload constructor
        public NameDisplayValueEventArgs(NameEditStatus longNameEditStatus, string longName, NameEditStatus shortNameEditStatus, string shortName)
        {
            m_longNameEditStatus = longNameEditStatus;
            m_longName = longName;

            m_shortNameEditStatus = shortNameEditStatus;
            m_shortName = shortName;
        }

        /// <summary>
        /// Lists the long name, the short name and the format component in that order, each after
        /// the base class text.
        /// </summary>
        public override string ToString()
        {
            var sbOut = new StringBuilder(base.ToString());

            sbOut.Append(" \n");

            sbOut.Append("Long: Status=")
                .Append(m_longNameEditStatus)
                .Append(": \"")
                .Append(m_longName)
                .Append("\" \n");

            sbOut.Append("Short: Status=")
                .Append(ShortNameEditStatus)
                .Append(": \"")
                .Append(m_shortName)
                .Append("\" \n");

            sbOut.Append("FormatComponent: \"")
                .Append(m_formatCompString)
                .Append("\"");

            return sbOut.ToString();
        }

        /// <summary>
        /// Uses only the long name; the short name and the format component are not part of the
        /// display string.
        /// </summary>
        public override string ToDisplayString()
        {
            return m_longName;
        }
    }

    [DataContract]
    [ProtoContract]
    public class LongNameSetValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        readonly NameEditStatus m_longNameEditStatus;

        public NameEditStatus LongNameEditStatus { get { return m_longNameEditStatus; } }

        [DataMember]
        [ProtoMember(2)]
        readonly string m_longName = "";

        public string LongName { get { return m_longName; } }

        /// <summary>
        /// The name comes before the status here, the reverse of the argument order in the other
        /// name classes.
        /// </summary>
        public LongNameSetValueEventArgs(string name, NameEditStatus status)
        {
            m_longNameEditStatus = status;
            m_longName = name;
        }

        public LongNameSetValueEventArgs() {}
    }

    [DataContract]
    [ProtoContract]
    public class ChannelNameOptionDisplayValueEventArgs : NameDisplayValueEventArgs
    {
        /// <summary>
        /// Calls the base parameterless constructor, as deserialization needs.
        /// </summary>
        public ChannelNameOptionDisplayValueEventArgs() : base() { }

        /// <summary>
        /// Copies only the two statuses and the two names. FormatCompString and the label
        /// properties below start out unset.
        /// </summary>
        public ChannelNameOptionDisplayValueEventArgs(NameDisplayValueEventArgs baseClassArgs)
        : base(baseClassArgs.LongNameEditStatus, baseClassArgs.LongName, baseClassArgs.ShortNameEditStatus, baseClassArgs.ShortName)
        {
        }

        /// <summary>
        /// These member numbers belong to the subclass's own protobuf message, which the base class
        /// nests under tag 100, so they do not clash with the base class's numbers 1 to 5.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string UserLabel { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string InheritedLabel { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string IoLogicalDevice { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public string IoPhysicalDevice { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string PathNumber { get; set; }

        /// <summary>
        /// Returns the property that matches the option, which is null if it was never assigned. An
        /// option with no case here throws NotImplementedException.
        /// </summary>
        public string GetName(ChannelNameOption option)
        {
            switch (option)
            {
            case ChannelNameOption.UserLabel:
                return UserLabel;

            case ChannelNameOption.InheritedLabel:
                return InheritedLabel;

            case ChannelNameOption.IoLogicalDevice:
                return IoLogicalDevice;

            case ChannelNameOption.IoPhysicalDevice:
                return IoPhysicalDevice;

            case ChannelNameOption.PathNumber:
                return PathNumber;
            }

            throw new NotImplementedException();
        }
    }

    [DataContract]
    [ProtoContract]
    public class OutputActionsListValueEventArgs : ValueEventArgs
    {
        public const int UnconfiguredRoutingUid = -1;

        [DataMember]
        [ProtoMember(1)]
        int m_cueUniqueId;

        [DataMember]
        [ProtoMember(2)]
        Dictionary<int, OutputActionLib.OutputActionEventArgs> m_outputActions;

        [DataMember]
        [ProtoMember(3)]
        readonly int[] m_routingUids;

        [DataMember]
        [ProtoMember(4)]
        List<CueOutputActionFirePoint> m_outputActionFirePoints;

        /// <summary>
        /// outputActions must not be null. Entries are keyed by their list index and null entries
        /// are skipped, so the original positions are kept with gaps: [a, null, b] becomes {0: a,
        /// 2: b}. The routing uids and fire points are stored as passed.
        /// </summary>
        public OutputActionsListValueEventArgs(int cueUniqueId, List<OutputActionLib.OutputActionEventArgs> outputActions, int[] routingUids, List<CueOutputActionFirePoint> outputActionFirePoints)
        {
            m_cueUniqueId = cueUniqueId;
            m_outputActions = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();
            
            for (int i = 0; i < outputActions.Count; ++i)
            {
                var outputAction = outputActions[i];
                if (outputAction != null)
                {
                    m_outputActions.Add(i, outputAction);
                }
            }

            m_routingUids = routingUids;

            m_outputActionFirePoints = outputActionFirePoints;
        }

        /// <summary>
        /// Starts with empty collections so that a default instance exposes no null collections.
        /// </summary>
        public OutputActionsListValueEventArgs()
        {
            m_outputActions = new Dictionary<int, OutputActionLib.OutputActionEventArgs>();
            m_routingUids = Array.Empty<int>();
            m_outputActionFirePoints = new List<CueOutputActionFirePoint>();
        }

        public int CueUniqueId { get { return m_cueUniqueId; } }
        /// <summary>
        /// These properties return the internal collections themselves, so any change a caller
        /// makes to them also changes this object.
        /// </summary>
        public Dictionary<int, OutputActionLib.OutputActionEventArgs> OutputActions { get { return m_outputActions; } }
        public int[] RoutingUids { get { return m_routingUids; } }
        public List<CueOutputActionFirePoint> OutputActionFirePoints { get { return m_outputActionFirePoints; } }
    }
}
