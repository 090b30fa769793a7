using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using JetBrains.Annotations;
using ProtoBuf;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Carries both modes so handlers can react to the transition and not only to the new state.
    /// </summary>
    public class CommandModeChangedEventArgs : EventArgs
    {
        public CommandMode OldMode { get; set; }

        public CommandMode NewMode { get; set; }
    }

    /// <summary>
    /// Plain status record with no serialization attributes; the properties are marked as used
    /// because they are read implicitly.
    /// </summary>
    public class ItemStatusData
    {
        [UsedImplicitly]
        public string ClientName { get; set; }

        [UsedImplicitly]
        public string ItemName { get; set; }

        [UsedImplicitly]
        public ProjectItemType ItemType { get; set; }

        [UsedImplicitly]
        public ModificationStatus ModStatus { get; set; }

    }

    #region cards

    #region session descriptions

    /// <summary>
    /// Datacontract to capture card layout information, as required by projectserver.
    /// </summary>
    [DataContract]
    public class DataSlotAssignment
    {
        /// <summary>
        ///  arbitrarily-lengthed UI name might get problematic as it becomes part of a persisted project file
        ///  and contributes to path lengths, e.g. the name could be entered with many consecutive
        ///  letter 'w's in Verdana font fileformat so it's too wide
        ///
        ///  possible solutions: a hard limit in the main UI like this, or maybe just clean up
        ///  path lengths in projectserver code
        /// </summary>
        public const int MaxUiNameLen = 16;

        // NB This constructor not suitable for DataMember implementing app
        public DataSlotAssignment(string tagPrefix, ComponentType appType, int slotIndex)
        {
            // With prefix "Slot", AppType AudioEngine and slotIndex 3, TagName becomes
            // "SlotAudioEngine3". The client fields are left at their defaults, Guid.Empty and
            // null.
            AppType = appType;
            TagName = tagPrefix + appType + slotIndex;
            SlotIndex = slotIndex;
        }

        /// <summary>
        /// Copies every serialized field so the copy serializes identically.
        /// </summary>
        public DataSlotAssignment(DataSlotAssignment other)
        {
            AppType = other.AppType;
            TagName = other.TagName;
            SlotIndex = other.SlotIndex;
            AssignedClientGuid = other.AssignedClientGuid;
            AssignedClientMachineName = other.AssignedClientMachineName;
            AssignedClientIpAddress = other.AssignedClientIpAddress;
            SavedClientMachineName = other.SavedClientMachineName;
        }


        /// <summary>
        /// For example  'AudioEngine' - along with TagName this should form a unique key to use
        /// </summary>
        [DataMember]
        [UsedImplicitly]
        public ComponentType AppType { get; private set; }

        /// <summary>
        /// For example 'AudioEngine3'
        /// </summary>
        [DataMember]
        [UsedImplicitly]
        public string TagName { get; private set; }

        /// <summary>
        /// For example the number 3 in TagName 'AudioEngine3'
        /// </summary>
        [DataMember]
        [UsedImplicitly]
        public int SlotIndex { get; private set; }

        /// <summary>
        /// The known client guid associated with the TagName of this AppType, or <see cref="Guid.Empty"/>.
        /// </summary>
        [DataMember]
        [UsedImplicitly]
        public Guid AssignedClientGuid { get; set; }

        /// <summary>
        /// NameServerClient will take this value into its Assigned List and MachineName fields if non-null
        /// and If that Guid is found in its Discovered list (so it can copy the other elements). Full stop.
        /// </summary>
        [DataMember]
        [UsedImplicitly]
        public string AssignedClientMachineName { get; set; }

        [DataMember]
        [UsedImplicitly]
        public string AssignedClientIpAddress { get; set; }

        /// <summary>
        /// Saved machine name to re-query after layout load to re-acquire AssignedClientIpAddress (in this same struct [sigh])
        /// </summary>
        [DataMember]
        [UsedImplicitly]
        public string SavedClientMachineName { get; set; }

        /// <summary>
        /// Display name limited to MaxUiNameLen characters. A 20 character machine name shows its
        /// first 16 characters, and a null or empty name shows "Empty".
        /// </summary>
        public string UiName
        {
            get
            {
                if (String.IsNullOrEmpty(SavedClientMachineName))
                    return "Empty";
                var len = SavedClientMachineName.Length;
                return SavedClientMachineName.Substring(0, len > MaxUiNameLen ? MaxUiNameLen : len);
            }
        }

        /// <summary>
        /// Assignment is decided by the IP address alone; a GUID or machine name without an address
        /// counts as unassigned.
        /// </summary>
        public bool AssignedToClient
        {
            get { return !String.IsNullOrWhiteSpace(AssignedClientIpAddress);  }
        }

        public override string ToString()
        {
            // When unassigned, the saved name is shown as "none" even if one is stored, and the
            // GUID is appended only in that case.
            return TagName + ": "
                + "AssignedClient='" + (AssignedToClient ? AssignedClientMachineName : "none") + ":" + (AssignedToClient ? AssignedClientIpAddress : "none") + "' "
                + "SavedClient='" + (!AssignedToClient ? "none" : SavedClientMachineName) + "' "
                + (AssignedToClient ? "" : "AssignedClientGUID=" + AssignedClientGuid);
        }
    }
    #endregion
    #endregion

    [DataContract]
    [ProtoContract]
    public class ProjectCmdAssignerArgs : ValueEventArgs
    {
        #region properties

        /// <summary>
        /// The ProtoMember numbers are the wire identity; changing or reusing them breaks peers
        /// built against the existing numbering.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public ProjectCommand ProjCmd { get; set; }

        [DataMember, ProtoMember(2)]
        public string PathArgument { get; set; }

        [DataMember, ProtoMember(3)]
        public string StringArgument { get; set; }

        [DataMember, ProtoMember(4)]
        public string OriginInfoStr { get; set; }
        #endregion

        public ProjectCmdAssignerArgs(ProjectCommand cmd, string pathArg)
        {
            ProjCmd = cmd;
            PathArgument = pathArg;
            // Records which process built the command and its local time, for tracing where a
            // command came from.
            OriginInfoStr = $"{ProcessUtil.ExecutableInfoString} ({DateTime.Now})";
        }

        public ProjectCmdAssignerArgs(ProjectCommand cmd, string pathArg, string stringArg) : this(cmd, pathArg)
        {
            StringArgument = stringArg;
        }

        /// <summary>
        /// Parameterless constructor for deserializers; OriginInfoStr is then only what was sent.
        /// </summary>
        public ProjectCmdAssignerArgs()
        {
        }

        public override string ToString()
        {
            return base.ToString() + $" Cmd:{ProjCmd} Path:\"{PathArgument}\" Origin:\"{OriginInfoStr}\"";
        }
    }

    [DataContract]
    [ProtoContract]
    public class ClientParticipantData
    {
        /// <summary>
        /// Needed by the serializers, which leave the string fields null.
        /// </summary>
        public ClientParticipantData() {}

        [DataMember, ProtoMember(1)] public ComponentType AppComponentType { get; set; }

        [DataMember, ProtoMember(2)] public string IpAddress { get; set; }

        [DataMember, ProtoMember(3)] public string MachineName { get; set; }

        [DataMember, ProtoMember(4)] public int Index { get; set; }

        [DataMember, ProtoMember(5)] public string NetworkGroupName { get; set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as ClientParticipantData);
        }

        public bool Equals(ClientParticipantData other)
        {
            if (other == null)
                return false;

            // The string comparisons use the static String.Equals, so null fields compare equal
            // only to null. The || with the && chain
            // means a reference match short-circuits everything.
            return ReferenceEquals(this, other) || other.GetType() == GetType()
                                                && AppComponentType.Equals(other.AppComponentType)
                                                && String.Equals(IpAddress, other.IpAddress, StringComparison.Ordinal)
                                                && String.Equals(MachineName, other.MachineName, StringComparison.Ordinal)
                                                && Index.Equals(other.Index)
                                                && String.Equals(NetworkGroupName, other.NetworkGroupName, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // A null IpAddress or NetworkGroupName hashes as 0. Index 0 zeroes the right-hand
            // term, and an AppComponentType of value 0 zeroes the left.
            return (((int) AppComponentType*(IpAddress?.GetHashCode() ?? 0)) ^ ((NetworkGroupName?.GetHashCode() ?? 0)*Index));
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} {1}", AppComponentType, IpAddress);
        }
    }

    [DataContract]
    [ProtoContract]
    public class CommandDetailsValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Copies the Clients reference rather than the list, so the original and the copy share
        /// one list.
        /// </summary>
        public CommandDetailsValueEventArgs(CommandDetailsValueEventArgs other)
        {
            CmdType = other.CmdType;
            Clients = other.Clients;
            IsCmdExecuting = other.IsCmdExecuting;
        }

        public CommandDetailsValueEventArgs()
        {
            // Starts with an empty list so that SequenceEqual and ToString work on a fresh
            // instance.
            Clients = new List<ClientParticipantData>();
        }


        #region properties

        [DataMember, ProtoMember(1)] public CommandType CmdType { get; set; }

        [DataMember, ProtoMember(2)] public List<ClientParticipantData> Clients { get; set; }

        [DataMember, ProtoMember(3)] public bool IsCmdExecuting { get; set; }

        #endregion

        /// <summary>
        /// Determines whether the specified Object is equal to the current object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified Object is equal to the current Object; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="obj">The Object to compare with the current Object. </param>
        public override bool Equals(object obj)
        {
            return Equals(obj as CommandDetailsValueEventArgs);
        }

        /// <summary>
        /// Determines whether the specified CommandDetailsValueEventArgs is equal to the current CommandDetailsValueEventArgs.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified CommandDetailsValueEventArgs is equal to the current CommandDetailsValueEventArgs; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="other">The CommandDetailsValueEventArgs to compare with the current CommandDetailsValueEventArgs. </param>
        public bool Equals(CommandDetailsValueEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // IsCmdExecuting is excluded, so two args that differ only in executing state compare
            // equal. Clients are compared in order, using ClientParticipantData.Equals.
            return (other.GetType() == this.GetType()
                    && CmdType.Equals(other.CmdType)
                    && Clients.SequenceEqual(other.Clients));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Only CmdType is hashed, which stays consistent with Equals because every equal pair
            // shares a CmdType.
            return CmdType.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0} [{1}]", CmdType,
                                 Clients.AsString(false, false));
        }
    }

    [DataContract]
    [ProtoContract]
    public class ProjectNavigatorAssignerArgs : FileNavigatorAssignerArgs
    {
        [DataMember, ProtoMember(1)]
        public DirItem CurrentProject { get; set; }

        [DataMember, ProtoMember(2)]
        public bool CurrentProjectValid { get; set; }

        [DataMember, ProtoMember(3)]
        public bool CurrentProjectIsTemplate { get; set; }

        public ProjectNavigatorAssignerArgs()
        {
        }

        public override string ToString()
        {
            // CurrentProjectIsTemplate is omitted from the text.
            return base.ToString() +
                   " CurProject='" + CurrentProject?.ToString() + "'"
                   + " CurProjectValid=" + CurrentProjectValid.ToString();
        }
    }

    [DataContract]
    [ProtoContract]
    public class ProjectSaveStatusEventArgs : ValueEventArgs
    {
        public ProjectSaveStatusEventArgs(SaveStatus saveStatus)
        {
            CurrentSaveStatus = saveStatus;
        }

        public ProjectSaveStatusEventArgs()
        {
        }

        public ProjectSaveStatusEventArgs(ProjectSaveStatusEventArgs other)
        {
            CurrentSaveStatus = other.CurrentSaveStatus;
        }

        [DataMember, ProtoMember(1)] public SaveStatus CurrentSaveStatus { get; set;}

        /// <summary>
        /// Determines whether the specified Object is equal to the current object.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified Object is equal to the current Object; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="obj">The Object to compare with the current Object. </param>
        public override bool Equals(object obj)
        {
            return Equals(obj as ProjectSaveStatusEventArgs);
        }

        /// <summary>
        /// Determines whether the specified ProjectSaveStatusEventArgs is equal to the current ProjectSaveStatusEventArgs.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if the specified ProjectSaveStatusEventArgs is equal to the current ProjectSaveStatusEventArgs; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="other">The ProjectSaveStatusEventArgs to compare with the current ProjectSaveStatusEventArgs. </param>
        public bool Equals(ProjectSaveStatusEventArgs other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // An exact type match is required, so a derived instance never equals a base one.
            return (other.GetType() == this.GetType()
                    && CurrentSaveStatus.Equals(other.CurrentSaveStatus));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            return CurrentSaveStatus.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString() + $" Save status={CurrentSaveStatus} ";
        }
    }

    /// <summary>
    /// There are no ProtoContract attributes, so this type travels only through the DataContract
    /// serializer.
    /// </summary>
    [DataContract]
    public class ProjectUIStatusEventArgs : ValueEventArgs
    {
        public ProjectUIStatusEventArgs()
        {
            // InfoString defaults to empty rather than null; deserialized instances keep whatever
            // was sent.
            InfoString = "";
        }
        #region properties

        [DataMember]
        [UsedImplicitly]
        public int ProgressPercent { get; set; }

        [DataMember]
        [UsedImplicitly]
        public string InfoString { get; set; }

        // true indicates that a Save As UI popup is needed - this would normally mean that the file target directory cannot be found
        [DataMember]
        [UsedImplicitly]
        public bool UserPopupNeeded { get; set; }

        #endregion
        public override string ToString()
        {
            return $"InfoStr={InfoString} Prog={ProgressPercent} Popup={UserPopupNeeded}";
        }

    }


    /// <summary>
    /// struct for distributing the full client database state around the client and server
    /// </summary>
    [Serializable]
    [DataContract]
    public class ClientInfo
    {
        #region members
        /// <summary>
        /// The fields carry the DataMember attributes, so the serialized names are the m_ field
        /// names and renaming one changes the contract.
        /// </summary>
        [DataMember] private string m_clientName;
        [DataMember] private string m_statusString;
        [DataMember] private string m_clientMacAddr;

        // this is just a time randomised unique id - not a persistence thing at all
        [NonSerialized, DataMember] private int m_processId;
        [DataMember] private int m_model;
        [DataMember] private ProjectClientType m_type;

        /// A list of strings that identify projects the client has loaded, and Id numbers defined by projectserver, by whcih
        /// projectserver can identify them later when handling save, setsavedir, switch, close etc commands
        [DataMember] private List<string> m_projectItems;

        /// <summary>
        /// Marked OptionalField and not DataMember, so the binary formatter tolerates data without
        /// it. A DataContract round trip leaves it null.
        /// </summary>
        [OptionalField]  // added to keep upward compatibility
        private List<string> m_mementoTypes;

        #endregion
        #region properties
        public string ClientName { get { return m_clientName; } set { m_clientName = value; } }

        /// <summary>
        /// Combined string containing all field values used to create Map values in NameServer
        /// </summary>
        public string ClientKeyStr
        {
            get
            {
                // The key is the MAC address followed directly by the model number, for example
                // "00A0" plus 7 gives "00A07". Two different pairs could therefore concatenate to
                // the same key.
                return String.Concat(m_clientMacAddr, m_model);
            }
        }

        public string ClientMacAddr { get { return m_clientMacAddr; } set { m_clientMacAddr = value; } }
        public int Model { get { return m_model; } set { m_model = value; } }
        public int ProcessID { get { return m_processId; } set { m_processId = value; } }
        /// <summary>
        /// Set only by the constructors; there is no setter.
        /// </summary>
        public ProjectClientType ClientType { get { return m_type; } }
        public string StatusString { get { return m_statusString; } set { m_statusString = value; } }

        public List<string> ProjectItems
        {
            get { return m_projectItems; }
            set { m_projectItems = value; }
        }

        /// set of projectmemento derived type names
        /// 1) manually generated in ClientProjectHandler registration method  
        public List<string> MementoTypes
        {
            get { return m_mementoTypes; }
            set { m_mementoTypes = value; } 
        }
        #endregion

        #region construction

        /// <summary>
        /// m_projectItems stays null here, while MementoTypes starts empty.
        /// </summary>
        public ClientInfo(string macAddr, string name, ProjectClientType type)
        {
            m_clientMacAddr = macAddr;
            ClientName = name;
            m_type = type;
            StatusString = "Unset";
            MementoTypes = new List<string>();
        }

        public ClientInfo(ClientInfo i)
        {
            m_clientName = i.m_clientName;
            m_clientMacAddr = i.m_clientMacAddr;
            m_model = i.m_model;
            m_processId = i.m_processId;
            m_type = i.m_type;
            m_statusString = i.m_statusString;
            // The lists are copied so edits to one instance do not reach the other; null stays
            // null.
            m_projectItems = i.m_projectItems != null ? new List<string>(i.m_projectItems) : null;
            m_mementoTypes = i.m_mementoTypes != null ? new List<string>(i.m_mementoTypes) : null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Id shows ClientKeyStr, which is never null because String.Concat returns an empty
            // string for null parts.
            sb.Append(string.Format("Type={0}, Name='{1}', Id={2}, Errstr={3} ProcId={4}, ItemsCount={5}",
                                      ClientType,
                                      ClientName != null ? ClientName : "null",
                                      ClientKeyStr != null ? ClientKeyStr : "null",
                                      StatusString != null ? StatusString : "null",
                                      ProcessID,
                                      ProjectItems != null ? ProjectItems.Count.ToString(CultureInfo.InvariantCulture) : "null"));
            return sb.ToString();
        }
        #endregion
    }

    [DataContract]
    [ProtoContract]
    public class MonitorModeMemento : ProjectMemento
    {
        [DataMember, ProtoMember(1)]
        [UsedImplicitly]
        public bool MonitorMode { get; set; }
    }

    [DataContract]
    [ProtoContract]
    [KnownType(typeof(ProjectItemMemento))]
    public class ProjectItemMemento
    {
        /// <summary>
        /// Shared and unsynchronised; System.Random is not safe for concurrent calls.
        /// </summary>
        private static readonly Random s_rand = new Random();

        [DataMember, ProtoMember(1)] private string m_name;
        [DataMember, ProtoMember(2)] private string m_fileName;
        [DataMember, ProtoMember(3)] private bool m_unsavedData;
        [DataMember, ProtoMember(4)] private ProjectMemento m_memento;
        [DataMember, ProtoMember(5)] private int m_mementoVersion;
        [DataMember, ProtoMember(6)] private int m_mementoMajorVersion;

        public string Name { get { return m_name; } }
        public string Filename { get { return m_fileName; } }
        public bool UnsavedData { get { return m_unsavedData; } }
        public ProjectMemento Memento { get { return m_memento; } }
        public int MementoMinorVersion { get { return m_mementoVersion; } }
        public int MementoMajorVersion { get { return m_mementoMajorVersion; } }

        [DataMember, ProtoMember(7)]
        public int MementoId { get; private set; }

        /// <summary>
        /// Used only by the deserializers.
        /// </summary>
        private ProjectItemMemento()
        {
        }

        public ProjectItemMemento(ProjectMemento memento, string name, string filename, int majorVersion, int minorVersion, bool unsaved)
        {
            m_name = name;
            m_fileName = filename;
            m_unsavedData = unsaved;
            SetProjectMemento(memento, majorVersion, minorVersion);
        }

        /// <summary>
        /// Setting a new memento draws a fresh random id so later commands can tell it apart from
        /// the previous one. A null memento gets id 0, but a non-null memento can also draw 0, and
        /// ids may repeat.
        /// </summary>
        public void SetProjectMemento(ProjectMemento newMemento, int mementoMajorVersion, int mementoMinorVersion)
        {
            MementoId = newMemento != null ? s_rand.Next() : 0;
            m_memento = newMemento;
            m_mementoMajorVersion = mementoMajorVersion;
            m_mementoVersion = mementoMinorVersion;
        }

        public void SetUnsavedStatus(bool newStatus)
        {
            m_unsavedData = newStatus;
        }

        public override string ToString()
        {
            return string.Format("{0}: Unsaved={1}  DataVersion={2}.{3} Filename={4} MementoType={5} Id={6}",
                                 Name,
                                 UnsavedData,
                                 MementoMajorVersion,
                                 MementoMinorVersion,
                                 Filename,
                                 Memento != null ? Memento.GetType().ToString() : "null",
                                 MementoId);
        }
    }

    [DataContract]
    public abstract class ProjectMemento
    {
        /// <summary>
        /// Subclasses such as MonitorModeMemento carry their own contract members.
        /// </summary>
        protected ProjectMemento()
        {
        }
    }
}
