/*
 * Defines the leaf node for one preset file: its path, its compacted names and a flag marking it
 * as the confirmed active preset.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    /// <summary>
    /// Leaf node of tree in directory list.
    /// </summary>
    public class PresetFileNode : Node
    {
        public PresetFileNode(string displayName, string path, Node rootNode, int maxDisplayNameLen)
        {
            DisplayName = NodeDisplayUtil.GetCompactedString(displayName, maxDisplayNameLen);
            // The file-list name is compacted to one character fewer than the display name.
            FileListDisplayName = NodeDisplayUtil.GetCompactedString(displayName, (maxDisplayNameLen - 1));
            Path = path;
            RootNode = rootNode;
        }

        public bool IsConfirmedActive { get; set; }
    }
}
