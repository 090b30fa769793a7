using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    #region TypedEventArgs

    //
    // A collection of event types that can be subscribed to in order to
    // handle error or warning messages from the PRIRORA.Assigner.  No need 
    // to check for null on the e parameter... valid events will always 
    // come with a valid e, even if it's empty.  In other words, events
    // will never be raised with a null e.
    //
    // Provide a common base class so that console applications (and
    // anything else) can check on exception / warning messages that
    // come back from the PRIRORA.Assigner and output them in an orderly
    // fashion.
    //

    [DataContract]
    [ProtoContract]
    [KnownType( typeof(StatusMsgEventArgs) )]
    [KnownType( typeof(WarningMsgEventArgs) )]
    [KnownType( typeof(ErrorMsgEventArgs) )]
    [KnownType( typeof(DebugMsgEventArgs) )]
    [KnownType( typeof(DebugErrorMsgEventArgs) )]
    [KnownType( typeof(AcknowledgeMsgEventArgs) )]
    [KnownType( typeof(MsgAssignerArgs.StatusMessageDuration) )]
    [ProtoInclude( 100, typeof(StatusMsgEventArgs) )]
    [ProtoInclude( 101, typeof(WarningMsgEventArgs) )]
    [ProtoInclude( 102, typeof(ErrorMsgEventArgs) )]
    [ProtoInclude( 103, typeof(DebugMsgEventArgs) )]
    [ProtoInclude( 104, typeof(DebugErrorMsgEventArgs) )]
    [ProtoInclude( 105, typeof(AcknowledgeMsgEventArgs) )]
    [ProtoInclude( 106, typeof(MsgAssignerArgs.StatusMessageDuration) )]
    public class MsgEventArgs : EventArgs
    {
        /// <summary>
        /// The actual error message
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private String m_message;

        /// <summary>
        /// The actual message duration
        /// </summary>
        [DataMember]
        [ProtoMember( 2 )]
        private MsgAssignerArgs.StatusMessageDuration m_duration;

        /// <summary>
        /// The message Identifier
        /// </summary>
        [DataMember]
        [ProtoMember( 3 )]
        private Guid m_id;

        /// <summary>
        /// The timestamp at which the message was created in (<see cref="DateTime.Now"/>)
        /// </summary>
        [DataMember]
        [ProtoMember( 4 )]
        private DateTime m_timestamp;

        /// <summary>
        /// A default Guid means "generate a new one". A caller-supplied id is kept, so a reply such
        /// as an acknowledgement can carry the id of the message it answers.
        /// </summary>
        public MsgEventArgs( string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard, Guid messageId = default(Guid) )
        {
            m_message = msg;
            m_duration = duration;

            // Because of this rule, Guid.Empty can never be stored as an id through this
            // constructor.
            m_id = messageId == default(Guid) ? Guid.NewGuid() : messageId;

            // The timestamp is local time at construction, not at sending. Deserialized instances
            // keep the sender's value.
            m_timestamp = DateTime.Now;

        }

        /// <summary>
        /// Protected, for deserialization and subclasses only. Every field stays at its default,
        /// including an empty Guid id.
        /// </summary>
        protected MsgEventArgs() {}

        // properties
        public String Message
        {
            get { return m_message; }
        }

        public MsgAssignerArgs.StatusMessageDuration Duration
        {
            get { return m_duration; }
        }

        public Guid Id
        {
            get { return m_id; }
        }

        public DateTime Timestamp
        {
            get { return m_timestamp; }
        }
    }

    /// <summary>
    /// EventArgs class for status message value.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    [DataContract]
    [ProtoContract]
    public class StatusMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMsgEventArgs"/> class.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="duration">The duration.</param>
        public StatusMsgEventArgs( string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard ) : base( msg, duration ) { }

        /// <summary>
        /// Needed by the serializers. Message stays null.
        /// </summary>
        public StatusMsgEventArgs() {}
    }

    /// <summary>
    /// EventArgs class for warning message value.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    [DataContract]
    [ProtoContract]
    public class WarningMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WarningMsgEventArgs"/> class.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="duration">The duration.</param>
        public WarningMsgEventArgs( string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard, Guid messageId = default(Guid) ) : base( msg, duration, messageId ) { }

        /// <summary>
        /// Unlike the status, error and debug types, this one lets a caller give the message id.
        /// </summary>
        public WarningMsgEventArgs() {}
    }

    /// <summary>
    /// EventArgs class for error message value.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    [DataContract]
    [ProtoContract]
    public class ErrorMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorMsgEventArgs"/> class.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="duration">The duration.</param>
        public ErrorMsgEventArgs( string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard ) : base( msg, duration ) { }

        public ErrorMsgEventArgs() {}
    }

    /// <summary>
    /// EventArgs class for debug message value.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    [DataContract]
    [ProtoContract]
    public class DebugMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMsgEventArgs"/> class.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="duration">The duration.</param>
        public DebugMsgEventArgs( string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard ) : base( msg, duration ) { }

        public DebugMsgEventArgs() {}
    }

    /// <summary>
    /// EventArgs class for debug error message value.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    [DataContract]
    [ProtoContract]
    public class DebugErrorMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DebugErrorMsgEventArgs"/> class.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="duration">The duration.</param>
        public DebugErrorMsgEventArgs( string msg, MsgAssignerArgs.StatusMessageDuration duration = MsgAssignerArgs.StatusMessageDuration.Standard ) : base( msg, duration ) { }

        public DebugErrorMsgEventArgs() {}
    }
    /// <summary>
    /// EventArgs class for acknowledge message value.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    [DataContract]
    [ProtoContract]
    public class AcknowledgeMsgEventArgs : MsgEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcknowledgeMsgEventArgs"/> class.
        /// </summary>
        public AcknowledgeMsgEventArgs( Guid messageId = default(Guid) ) : base( string.Empty, MsgAssignerArgs.StatusMessageDuration.Standard, messageId ) { }

        /// <summary>
        /// Parameterless deserialization constructor. It leaves the id and message at their
        /// defaults, unlike the other constructor, which sets an empty message.
        /// </summary>
        public AcknowledgeMsgEventArgs() {}
    }

    #endregion
}
