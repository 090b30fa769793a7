/*
 * Defines the command messages that edit a cue list, each a ValueEventArgs subtype that can be
 * serialized both with DataContract and with protobuf-net. There are two command families.
 * CueCmdValueEventArgs carries the unique id of one cue, and its subclasses add the data for one
 * edit. AllCueCmdValueEventArgs carries no cue id, and its subclasses set one list-wide flag or
 * mode. Each base class registers its subclasses twice, once with KnownType and once with a
 * ProtoInclude tag, so a receiver holding a base reference can rebuild the concrete command. The
 * file also has a base class for automation display updates, CueManagerMode text helpers that
 * depend on a product-family option, and the CueGroupId value type.
 */
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    // Every subclass needs both a KnownType entry and a ProtoInclude with its own tag; without the
    // tag, protobuf-net cannot rebuild the subtype from its stream. The tags 100 to 115 identify
    // the subtype on the wire, so an existing tag must never be renumbered or reused. Tags only
    // need to be unique among this class's own members and includes, which is why they start at
    // 100, above the member number 1 used here.
    [KnownType(typeof(DeleteCueValueEventArgs))]
    [KnownType(typeof(DuplicateCueValueEventArgs))]
    [KnownType(typeof(FireCueValueEventArgs))]
    [KnownType(typeof(SelectCueValueEventArgs))]
    [KnownType(typeof(SetCueGroupValueEventArgs))]
    [KnownType(typeof(SetCueNameValueEventArgs))]
    [KnownType(typeof(SetCueSkipValueEventArgs))]
    [KnownType(typeof(MoveCueValueEventArgs))]
    [KnownType(typeof(SetCueNotesValueEventArgs))]
    [KnownType(typeof(InputActionCmdEventArgs))]
    [KnownType(typeof(OutputActionCmdEventArgs))]
    [KnownType(typeof(ModifyCueSceneFilterValueEventArgs))]
    [KnownType(typeof(SetCueTransitionTimeValueEventArgs))]
    [KnownType(typeof(SetOutputActionFirePointValueEventArgs))]
    [KnownType(typeof(SetCueNumberValueEventArgs))]
    [KnownType(typeof(SetCueLockedValueEventArgs))]
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(DeleteCueValueEventArgs))]
    [ProtoInclude(101, typeof(DuplicateCueValueEventArgs))]
    [ProtoInclude(102, typeof(FireCueValueEventArgs))]
    [ProtoInclude(103, typeof(SelectCueValueEventArgs))]
    [ProtoInclude(104, typeof(SetCueGroupValueEventArgs))]
    [ProtoInclude(105, typeof(SetCueNameValueEventArgs))]
    [ProtoInclude(106, typeof(SetCueSkipValueEventArgs))]
    [ProtoInclude(107, typeof(MoveCueValueEventArgs))]
    [ProtoInclude(108, typeof(SetCueNotesValueEventArgs))]
    [ProtoInclude(109, typeof(InputActionCmdEventArgs))]
    [ProtoInclude(110, typeof(OutputActionCmdEventArgs))]
    [ProtoInclude(111, typeof(ModifyCueSceneFilterValueEventArgs))]
    [ProtoInclude(112, typeof(SetCueTransitionTimeValueEventArgs))]
    [ProtoInclude(113, typeof(SetOutputActionFirePointValueEventArgs))]
    [ProtoInclude(114, typeof(SetCueNumberValueEventArgs))]
    [ProtoInclude(115, typeof(SetCueLockedValueEventArgs))]
    public class CueCmdValueEventArgs : ValueEventArgs
    {
        // Stored as member 1. Subclasses can also use member 1 for their own fields without a
        // clash, because protobuf-net writes each inheritance level's fields in a separate nested
        // message.
        [DataMember]
        [ProtoMember(1)]
        Int32 m_uniqueId;

        // Read-only after construction, so a command always refers to the cue it was built for.
        public Int32 UniqueId => m_uniqueId;

        public CueCmdValueEventArgs(Int32 uniqueId)
        {
            m_uniqueId = uniqueId;
        }

        // Serializers use this constructor when they build an instance, and it leaves UniqueId at
        // 0 until the stored value is read back. Subclasses with no cue id of their own also go
        // through it.
        public CueCmdValueEventArgs()
        {
        }
    }

    /// <summary>
    /// Registers the list-wide commands in the same two ways as the per-cue base above. The tag
    /// numbers here are scoped to this class, so they can repeat the values used by
    /// CueCmdValueEventArgs.
    /// </summary>
    [KnownType(typeof(SetSkipAllValueEventArgs))]
    [KnownType(typeof(SetSkipBypassValueEventArgs))]
    [KnownType(typeof(SetSkipActionColumnEventArgs))]
    [KnownType(typeof(SetCrossfadeBypassValueEventArgs))]
    [KnownType(typeof(SetTransitionBypassValueEventArgs))]
    [KnownType(typeof(SetGroupEditBypassValueEventArgs))]
    [KnownType(typeof(SetGroupEditAllValueEventArgs))]
    [KnownType(typeof(SetGoBypassValueEventArgs))]
    [KnownType(typeof(SetSceneIdBypassValueEventArgs))]
    [KnownType(typeof(SetLockModeValueEventArgs))]
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(SetSkipAllValueEventArgs))]
    [ProtoInclude(101, typeof(SetSkipBypassValueEventArgs))]
    [ProtoInclude(102, typeof(SetSkipActionColumnEventArgs))]
    [ProtoInclude(103, typeof(SetCrossfadeBypassValueEventArgs))]
    [ProtoInclude(104, typeof(SetTransitionBypassValueEventArgs))]
    [ProtoInclude(105, typeof(SetGroupEditBypassValueEventArgs))]
    [ProtoInclude(106, typeof(SetGroupEditAllValueEventArgs))]
    [ProtoInclude(107, typeof(SetGoBypassValueEventArgs))]
    [ProtoInclude(108, typeof(SetSceneIdBypassValueEventArgs))]
    [ProtoInclude(109, typeof(SetLockModeValueEventArgs))]
    public class AllCueCmdValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Has no fields of its own, so a command of this family means only what its concrete
        /// subclass carries.
        /// </summary>
        public AllCueCmdValueEventArgs()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class DeleteCueValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// Adds no data: the concrete type is the command and UniqueId names the cue it targets.
        /// FireCueValueEventArgs and SelectCueValueEventArgs follow the same pattern.
        /// </summary>
        public DeleteCueValueEventArgs(Int32 uniqueId)
            : base(uniqueId)
        {
        }

        public DeleteCueValueEventArgs()
            : base()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class DuplicateCueValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// Nullable, so a sender can leave the insert position unset.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        int? m_insertAtId;
        [DataMember]
        [ProtoMember(2)]
        List<int> m_cuesToCopy;

        /// <summary>
        /// Does not pass a cue id to the base class, so UniqueId stays 0 and the cues are named
        /// only by cuesToCopy. The list is stored by reference, so a caller that later changes it
        /// also changes CuesToCopy.
        /// </summary>
        public DuplicateCueValueEventArgs(int? insertAtId, List<int> cuesToCopy)
        {
            m_insertAtId = insertAtId;
            m_cuesToCopy = cuesToCopy;
        }

        public DuplicateCueValueEventArgs()
            : base()
        {
        }

        public int? InsertAtId => m_insertAtId;

        public List<int> CuesToCopy => m_cuesToCopy;
    }

    [DataContract]
    [ProtoContract]
    public class FireCueValueEventArgs : CueCmdValueEventArgs
    {
        public FireCueValueEventArgs(Int32 uniqueId)
            : base(uniqueId)
        {
        }


        public FireCueValueEventArgs()
            : base()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class InputActionCmdEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// The payload for one input action. InputActionIndex picks which of the cue's input
        /// actions it applies to.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        InputActionCmdData m_data;
        [DataMember]
        [ProtoMember(2)]
        Int32 m_inputActionIndex;

        public InputActionCmdData Data => m_data;

        public Int32 InputActionIndex => m_inputActionIndex;

        /// <summary>
        /// The cueId argument becomes the base UniqueId, so this command is addressed to one cue
        /// like the others in its family.
        /// </summary>
        public InputActionCmdEventArgs(Int32 cueId, Int32 inputActionIndex, InputActionCmdData data)
            : base(cueId)
        {
            m_inputActionIndex = inputActionIndex;
            m_data = data;
        }

        public InputActionCmdEventArgs()
            : base()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class ModifyCueSceneFilterValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// Wraps a whole scene-filter command, which is serialized as a nested message in member 1.
        /// This lets a scene-filter edit be targeted at the cue named by UniqueId.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        SetSceneFilterValueEventArgs m_setSceneFilterValueEventArgs;

        public ModifyCueSceneFilterValueEventArgs(Int32 uniqueId, SetSceneFilterValueEventArgs setSceneFilterValueEventArgs)
            : base(uniqueId)
        {
            m_setSceneFilterValueEventArgs = setSceneFilterValueEventArgs;
        }

        public ModifyCueSceneFilterValueEventArgs()
            : base()
        {
        }

        public SetSceneFilterValueEventArgs SetSceneFilterValueEventArgs => m_setSceneFilterValueEventArgs;
    }

    [DataContract]
    [ProtoContract]
    public class MoveCueValueEventArgs : CueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        int? m_insertAtId;
        [DataMember]
        [ProtoMember(2)]
        List<int> m_cuesToMove;

        /// <summary>
        /// Like the duplicate command, this constructor leaves UniqueId at 0; the cues to move come
        /// only from cuesToMove, which is kept by reference.
        /// </summary>
        public MoveCueValueEventArgs(int? insertAtId, List<int> cuesToMove)
        {
            m_insertAtId = insertAtId;
            m_cuesToMove = cuesToMove;
        }

        public MoveCueValueEventArgs()
            : base()
        {
        }

        public int? InsertAtId => m_insertAtId;

        public List<int> CuesToMove => m_cuesToMove;
    }

    [DataContract]
    [ProtoContract]
    public class OutputActionCmdEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// The payload for one output action. m_outputActionIndex picks which of the cue's output
        /// actions it applies to.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        OutputActionCmdData m_data;
        [DataMember]
        [ProtoMember(2)]
        Int32 m_outputActionIndex;

        public OutputActionCmdData Data => m_data;

        public Int32 OutputActionIndex => m_outputActionIndex;

        /// <summary>
        /// cueId is passed on as the base UniqueId, so the index and data always come paired with
        /// the cue they belong to.
        /// </summary>
        public OutputActionCmdEventArgs(Int32 cueId, Int32 outputActionIndex, OutputActionCmdData data)
            : base(cueId)
        {
            m_outputActionIndex = outputActionIndex;
            m_data = data;
        }

        public OutputActionCmdEventArgs()
            : base()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class SelectCueValueEventArgs : CueCmdValueEventArgs
    {
        public SelectCueValueEventArgs(Int32 uniqueId)
            : base(uniqueId)
        {
        }

        public SelectCueValueEventArgs()
            : base()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class SetCrossfadeBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        /// <summary>
        /// List-wide flag with no cue id. The other bypass commands below have the same shape: one
        /// bool in member 1, and a parameterless constructor for deserialization that leaves the
        /// flag false.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        bool m_crossfadeBypass;

        public SetCrossfadeBypassValueEventArgs(bool crossfadeBypass)
        {
            m_crossfadeBypass = crossfadeBypass;
        }

        public SetCrossfadeBypassValueEventArgs()
        {
        }

        public bool CrossfadeBypass => m_crossfadeBypass;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueGroupValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// CueGroupId is a struct, so a command built with the parameterless constructor holds
        /// group 0, which CueGroupId treats as NoGroupId.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        CueGroupId m_groupId;

        public SetCueGroupValueEventArgs(Int32 uniqueId, CueGroupId groupId)
            : base(uniqueId)
        {
            m_groupId = groupId;
        }

        public SetCueGroupValueEventArgs()
            : base()
        {
        }

        public CueGroupId GroupId => m_groupId;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueLockedValueEventArgs : CueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_locked;

        public SetCueLockedValueEventArgs(Int32 uniqueId, bool locked)
            : base(uniqueId)
        {
            m_locked = locked;
        }

        public SetCueLockedValueEventArgs()
            : base()
        {
        }

        public bool Locked => m_locked;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueNameValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// Sent as given, with no check. A null or empty name reaches the receiver unchanged.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        string m_newName;

        public SetCueNameValueEventArgs(Int32 uniqueId, String newName)
            : base(uniqueId)
        {
            m_newName = newName;
        }

        public SetCueNameValueEventArgs()
            : base()
        {
        }

        public string NewName => m_newName;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueNotesValueEventArgs : CueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        string m_newNotes;

        public SetCueNotesValueEventArgs(Int32 uniqueId, String newNotes)
            : base(uniqueId)
        {
            m_newNotes = newNotes;
        }

        public SetCueNotesValueEventArgs()
            : base()
        {
        }

        public string NewNotes => m_newNotes;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueNumberValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// The cue number travels as a string and is not parsed or validated here.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        string m_newNumber;

        public SetCueNumberValueEventArgs(Int32 uniqueId, String newNumber)
            : base(uniqueId)
        {
            m_newNumber = newNumber;
        }

        public SetCueNumberValueEventArgs()
            : base()
        {
        }

        public string NewNumber => m_newNumber;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueSkipValueEventArgs : CueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_skip;

        public SetCueSkipValueEventArgs(Int32 uniqueId, bool skip)
            : base(uniqueId)
        {
            m_skip = skip;
        }

        public SetCueSkipValueEventArgs()
            : base()
        {
        }

        public bool Skip => m_skip;
    }

    [DataContract]
    [ProtoContract]
    public class SetCueTransitionTimeValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// The new automatic transition time for the cue identified by UniqueId.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        Timecode m_autoTransitionTime;

        public SetCueTransitionTimeValueEventArgs(Int32 uniqueId, Timecode autoTransitionTime)
            : base(uniqueId)
        {
            m_autoTransitionTime = autoTransitionTime;
        }

        public SetCueTransitionTimeValueEventArgs()
            : base()
        {
        }

        public Timecode AutoTransitionTime => m_autoTransitionTime;
    }

    [DataContract]
    [ProtoContract]
    public class SetGoBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_goBypass;

        public SetGoBypassValueEventArgs( bool goBypass )
        {
            m_goBypass = goBypass;
        }

        public SetGoBypassValueEventArgs()
        {
        }

        public bool GoBypass => m_goBypass;
    }

    [DataContract]
    [ProtoContract]
    public class SetGroupEditAllValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_groupEditAll;

        public SetGroupEditAllValueEventArgs(bool groupEditAll)
        {
            m_groupEditAll = groupEditAll;
        }

        public SetGroupEditAllValueEventArgs()
        {
        }

        public bool GroupEditAll => m_groupEditAll;
    }

    [DataContract]
    [ProtoContract]
    public class SetGroupEditBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_groupEditBypass;

        public SetGroupEditBypassValueEventArgs(bool groupEditBypass)
        {
            m_groupEditBypass = groupEditBypass;
        }

        public SetGroupEditBypassValueEventArgs()
        {
        }

        public bool GroupEditBypass => m_groupEditBypass;
    }

    /// <summary>
    /// Unlike the other commands, this one serializes an auto-property with a private setter
    /// instead of a named backing field; ProtoMember(1) sits on the property.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class SetLockModeValueEventArgs : AllCueCmdValueEventArgs
    {
        public SetLockModeValueEventArgs(CueLockMode lockMode)
        {
            LockMode = lockMode;
        }

        public SetLockModeValueEventArgs()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public CueLockMode LockMode { get; private set; }
    }

    [DataContract]
    [ProtoContract]
    public class SetOutputActionFirePointValueEventArgs : CueCmdValueEventArgs
    {
        /// <summary>
        /// Index into the cue's output actions. Together with UniqueId, it picks the single output
        /// action whose fire point changes.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        Int32 m_outputActionIndex;
        [DataMember]
        [ProtoMember(2)]
        CueOutputActionFirePoint m_firePoint;

        public Int32 OutputActionIndex => m_outputActionIndex;

        public CueOutputActionFirePoint FirePoint => m_firePoint;

        public SetOutputActionFirePointValueEventArgs(Int32 uniqueId, Int32 outputActionIndex, CueOutputActionFirePoint firePoint)
            : base(uniqueId)
        {
            m_outputActionIndex = outputActionIndex;
            m_firePoint = firePoint;
        }

        public SetOutputActionFirePointValueEventArgs()
            : base()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class SetSceneIdBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_sceneIdBypass;

        public SetSceneIdBypassValueEventArgs(bool sceneIdBypass)
        {
            m_sceneIdBypass = sceneIdBypass;
        }

        public SetSceneIdBypassValueEventArgs()
        {
        }

        public bool SceneIdBypass => m_sceneIdBypass;
    }

    /// <summary>
    /// Abstract base for skipping one action column across the list. Its two concrete subclasses
    /// decide whether ColumnIndex counts input actions or output actions, because the base fields
    /// alone do not say which. These subtypes have their own tag space, nested inside the
    /// AllCueCmdValueEventArgs include at tag 102.
    /// </summary>
    [KnownType(typeof(SetSkipInputActionColumnEventArgs))]
    [KnownType(typeof(SetSkipOutputActionColumnEventArgs))]
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(SetSkipInputActionColumnEventArgs))]
    [ProtoInclude(101, typeof(SetSkipOutputActionColumnEventArgs))]
    public abstract class SetSkipActionColumnEventArgs : AllCueCmdValueEventArgs
    {
        /// <summary>
        /// Declared readonly, so code can only set these fields in the constructor; the fields are
        /// still marked as serialized members 1 and 2.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        readonly Int32 m_columnIndex;
        [DataMember]
        [ProtoMember(2)]
        readonly bool m_skip;

        public Int32 ColumnIndex => m_columnIndex;

        public bool Skip => m_skip;

        protected SetSkipActionColumnEventArgs( Int32 columnIndex, bool skip )
        {
            m_columnIndex = columnIndex;
            m_skip = skip;
        }

        /// <summary>
        /// Protected so that only the two subclasses' parameterless constructors, which the
        /// serializers use, can call it.
        /// </summary>
        protected SetSkipActionColumnEventArgs()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class SetSkipInputActionColumnEventArgs : SetSkipActionColumnEventArgs
    {
        /// <summary>
        /// Passes the input action index on as the shared ColumnIndex. The output variant below
        /// does the same with an output action index.
        /// </summary>
        public SetSkipInputActionColumnEventArgs(Int32 inputActionIndex, bool skip)
            : base(inputActionIndex, skip)
        {
        }

        public SetSkipInputActionColumnEventArgs()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class SetSkipOutputActionColumnEventArgs : SetSkipActionColumnEventArgs
    {
        public SetSkipOutputActionColumnEventArgs(Int32 outputActionIndex, bool skip)
            : base(outputActionIndex, skip)
        {
        }

        public SetSkipOutputActionColumnEventArgs()
        {
        }
    }

    [DataContract]
    [ProtoContract]
    public class SetSkipAllValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_skip;

        /// <summary>
        /// Sets the skip state for every cue at once, unlike SetCueSkipValueEventArgs, which
        /// targets a single cue by UniqueId.
        /// </summary>
        public SetSkipAllValueEventArgs(bool skip)
        {
            m_skip = skip;
        }

        public SetSkipAllValueEventArgs()
        {
        }

        public bool Skip => m_skip;
    }

    [DataContract]
    [ProtoContract]
    public class SetSkipBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_skipBypass;

        public SetSkipBypassValueEventArgs(bool skipBypass)
        {
            m_skipBypass = skipBypass;
        }

        public SetSkipBypassValueEventArgs()
        {
        }

        public bool SkipBypass => m_skipBypass;
    }

    [DataContract]
    [ProtoContract]
    public class SetTransitionBypassValueEventArgs : AllCueCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        bool m_transitionBypass;

        public SetTransitionBypassValueEventArgs(bool transitionBypass)
        {
            m_transitionBypass = transitionBypass;
        }

        public SetTransitionBypassValueEventArgs()
        {
        }

        public bool TransitionBypass => m_transitionBypass;
    }

    /// <summary>
    /// Separate base for messages that update an automation display rather than edit cues. It
    /// registers three subtypes with its own tags, starting at 100.
    /// </summary>
    [KnownType(typeof(CueNavigatorValueEventArgs))]
    [KnownType(typeof(CueNavigatorCrossfadeTransitionProgressValueEventArgs))]
    [KnownType(typeof(CueListValueEventArgs))]
    [DataContract]
    [ProtoContract]
    [ProtoInclude(100, typeof(CueNavigatorValueEventArgs))]
    [ProtoInclude(101, typeof(CueNavigatorCrossfadeTransitionProgressValueEventArgs))]
    [ProtoInclude(102, typeof(CueListValueEventArgs))]
    public class AutomationDisplayValueEventArgs : ValueEventArgs
    {
        public AutomationDisplayValueEventArgs()
        {
        }
    }

    public static class CueManagerModeHelper
    {
        /// <summary>
        /// Turns a mode into a display name, and the names depend on the product family. With
        /// IsBroadcastFamily set, Concert gives "Show". Otherwise Concert gives "Concert". Hybrid
        /// gives "Hybrid" either way, and every other value, including any unlisted enum value,
        /// falls through to "Theatre".
        /// </summary>
        public static string ToDescription( this CueManagerMode cueManagerMode )
        {
            // The option is read on every call, so the same mode can yield different text if the
            // option changes while the program runs.
            if (Options.Options.IsBroadcastFamily)
            {
                switch (cueManagerMode)
                {
                    case CueManagerMode.Concert:
                        return "Show";

                    case CueManagerMode.Hybrid:
                        return "Hybrid";

                    default:
                        return "Theatre";
                }
            }
            switch (cueManagerMode)
            {
                case CueManagerMode.Concert:
                    return "Concert";

                case CueManagerMode.Hybrid:
                    return "Hybrid";

                default:
                    return "Theatre";
            }
        }

        /// <summary>
        /// Returns labels ordered from short to full, for example { "Thtr", "Theatre" }. In the
        /// broadcast family, Concert yields the one-element array { "Show" }, so callers must not
        /// assume two entries. A new array is built on every call.
        /// </summary>
        public static string[] ToLegends(this CueManagerMode cueManagerMode)
        {
            if (Options.Options.IsBroadcastFamily)
            {
                switch (cueManagerMode)
                {
                    case CueManagerMode.Concert:
                        return new string[] { "Show" };

                    case CueManagerMode.Hybrid:
                        return new string[] { "Hybr", "Hybrid" };

                    default:
                        return new string[] { "Thtr", "Theatre" };
                }
            }
            // Outside the broadcast family, every case returns two labels, and unknown modes fall
            // to the Theatre pair, as in ToDescription.
            switch (cueManagerMode)
            {
                case CueManagerMode.Concert:
                    return new string[] { "Cnrt", "Concert" };

                case CueManagerMode.Hybrid:
                    return new string[] { "Hybr", "Hybrid" };

                default:
                    return new string[] { "Thtr", "Theatre" };
            }
        }
    }

    [DataContract]
    [ProtoContract]
    public struct CueGroupId
    {
        /// <summary>
        /// These bounds are not enforced by the constructor: new CueGroupId(42) keeps 42, and its
        /// InGroup property returns true.
        /// </summary>
        public static readonly Int32 NoGroupId = 0;
        public static readonly Int32 MinGroupId = 1;
        public static readonly Int32 MaxGroupId = 10;

        /// <summary>
        /// A default CueGroupId has 0 here, which equals NoGroupId, so an unset group means no
        /// group.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        Int32 m_groupId;

        public Int32 GroupId => m_groupId;

        /// <summary>
        /// Any value other than 0, including a negative one, counts as being in a group.
        /// </summary>
        public bool InGroup => m_groupId != NoGroupId;

        public CueGroupId(Int32 initVal)
        {
            m_groupId = initVal;
        }

        /// <summary>
        /// Uses the invariant culture so the text does not depend on the machine's locale; for
        /// example, group 3 always gives "3".
        /// </summary>
        public override string ToString() => m_groupId.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
