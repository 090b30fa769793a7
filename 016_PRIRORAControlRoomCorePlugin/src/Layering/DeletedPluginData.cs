using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    /// <summary>
    /// This class represents data stored when a plugin is deleted by a user, to support security of
    /// changes made by the user post-plugin-deletion.
    /// <para>The data is deleted after a fixed amount of time has elapsed and any plugins instantiated post the
    /// data deletion will not be able to recover data from any deleted plugins.</para>
    /// <para>Equality is by session ID, position, group ID and plugin unique ID.</para>
    /// </summary>
    public class DeletedPluginData
    {
        /// <summary>
        /// Starts true. CheckAndRemoveUsedEntries sets it false on the first check that finds the
        /// entry unused in a restore.
        /// </summary>
        public bool IsNewlyCreated { get; set; } = true;

        /// <summary>
        /// The sibling lists are stored as given, each ordered nearest-first from the deleted
        /// position.
        /// </summary>
        public DeletedPluginData(DawPluginProxy proxy, System.DateTime timeOfDeletion,
            List<int> lowerSiblingIds, List<int> upperSiblingIds)
        {
            TrackName = proxy.TrackName;
            SessionId = proxy.SessionId;
            Position = proxy.GuiPosition;
            GroupId = proxy.GroupId;
            PluginUniqueId = proxy.PluginUniqueId;
            DeletionTime = timeOfDeletion;
            IsDuplicate = proxy.IsDuplicate;
            HasInvalidSessionData = proxy.HasInvalidSessionData;
            LowerSiblingIds = lowerSiblingIds;
            UpperSiblingIds = upperSiblingIds;
            TrackNameAvailable = !proxy.HostDoesNotSendTrackNames();
        }

        /// <summary>
        /// Constructor used by the "find" method, to create an instance against which to compare.
        /// </summary>
        /// <param name="proxy"></param>
        public DeletedPluginData(DawPluginProxy proxy)
        {
            TrackName = proxy.TrackName;
            SessionId = proxy.SessionId;
            Position = proxy.GuiPosition;
            GroupId = proxy.GroupId;
            PluginUniqueId = proxy.PluginUniqueId;
            // MinValue marks this instance as a lookup probe rather than a recorded deletion.
            DeletionTime = System.DateTime.MinValue;
            TrackNameAvailable = !proxy.HostDoesNotSendTrackNames();
        }

        public string TrackName { get; }
        public int SessionId { get; }
        public int Position { get; }
        public int GroupId { get; }
        public int PluginUniqueId { get; }
        public bool IsDuplicate { get; }
        public bool HasInvalidSessionData { get; }
        public System.DateTime DeletionTime { get; }

        /// <summary>
        /// When true, the next CheckAndRemoveUsedEntries call removes this entry.
        /// </summary>
        public bool UsedInRestore { get; set; }

        /// <summary>
        /// Gets the lower sibling ids.
        /// <para>
        /// Deleted plugins are stored along with their two immediate siblings, if any. Lower siblings are the plugin
        /// instances with UIDs immediately coincident to, or below, this plugin's position.
        /// </para>
        /// </summary>
        /// <value>
        /// The lower sibling ids.
        /// </value>
        public IReadOnlyList<int> LowerSiblingIds { get; }
        /// <summary>
        /// Gets the upper sibling ids.
        /// <para>
        /// Deleted plugins are stored along with their two immediate siblings, if any. Upper siblings are the
        /// plugin instances with UIDs immediately above this plugin's position.
        /// </para>
        /// </summary>
        public IReadOnlyList<int> UpperSiblingIds { get; }

        /// <summary>
        /// False when the host does not send track names at all.
        /// </summary>
        public bool TrackNameAvailable { get; }

        /// <summary>
        /// A blank track name is acceptable only when the host never sends names. For example, an
        /// empty name with TrackNameAvailable true fails.
        /// </summary>
        public bool TrackNameValid => !string.IsNullOrWhiteSpace(TrackName) || !TrackNameAvailable;

        public bool HasValidStoredData()
        {
            // A zero or negative position or session ID makes the entry unusable for restoring.
            return Position > 0 && TrackNameValid && SessionId > 0;
        }

        #region Equals Test Utilities
        public bool Equals(DeletedPluginData other)
        {
            if (other == null)
            {
                return false;
            }
            // Requiring an exact type match means a subclass instance never equals a base
            // instance.
            if (other.GetType() != GetType())
            {
                return false;
            }
            // TrackName, deletion time, flags and siblings take no part in equality.
            if (Position.Equals(other.Position) &&
                SessionId.Equals(other.SessionId) &&
                PluginUniqueId.Equals(other.PluginUniqueId) &&
                GroupId.Equals(other.GroupId))
            {
                return true;
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            // Objects that are not DeletedPluginData become null here and compare unequal.
            return Equals(obj as DeletedPluginData);
        }

        public override int GetHashCode()
        {
            return SessionId + Position + GroupId + PluginUniqueId;
        }

        public override string ToString()
        {
            return $"[Track Name \"{TrackName}\"] [Session ID {SessionId}] [Position {Position}] [Group ID {GroupId}]" +
                   $" [UID {PluginUniqueId}] {((IsDuplicate) ? "DUP " : "")}{((HasInvalidSessionData) ? "INVALID " : "")}" +
                   $"[Deletion Time {DeletionTime}]" +
                   $"[Lower IDs {LowerSiblingIds.AsString()}] [Upper IDs {UpperSiblingIds.AsString()}";
        }
        #endregion Equals Test Utilities
    }
}
