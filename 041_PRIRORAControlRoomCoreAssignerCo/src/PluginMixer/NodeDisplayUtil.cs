using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    /// <summary>
    /// Builds the fixed-size name window shown on the surface and answers position, percentage and
    /// confirm-flag queries over a DirectoryNode tree.
    /// </summary>
    public class NodeDisplayUtil
    {
        private readonly int m_numSiblingsPerSideToDisplay;
        private readonly List<string> m_emptyList;

        public NodeDisplayUtil(int displayWindowSize)
        {
            // The window needs a single centre slot, so the size must be odd; e.g. 7 gives 3
            // siblings either side.
            PRIRORA.UtilsLib.PriroraAssert.Assert(displayWindowSize % 2 == 1);

            m_numSiblingsPerSideToDisplay = (displayWindowSize / 2);
            // Shared template of blank entries; returned as-is for an invalid position, so callers
            // must not modify the list they get back.
            m_emptyList = Enumerable.Repeat(string.Empty, displayWindowSize).ToList();
        }


        /// <summary>
        /// Returns the display name of the parent directory.
        /// </summary>
        public string GetParentDirDisplayName(DirectoryNode directoryNode)
        {
            if (directoryNode?.ParentNode != null)
                return directoryNode.ParentNode.DisplayName;

            return string.Empty;
        }


        public string GetDisplayName(Node node) => node == null ? string.Empty : node.DisplayName;




        /// <summary>
        /// Returns a display list with the node at position and its surrounding siblings.
        /// List is empty if invalid.
        /// </summary>
        public List<string> GenerateDirectoryDisplayList(DirectoryNode directoryNode, int childNodePos)
        {
            var nodeAtCurrentPos = GetNodeAtPosition(directoryNode, childNodePos);
            if (nodeAtCurrentPos == null)
                return m_emptyList;

            return GetNodeAndSiblingNodesDirDisplayNames(nodeAtCurrentPos);
        }


        /// <summary>
        /// Returns the node at the specified position in the sibling nodes of the given directory node.
        /// Returns null if invalid.
        /// </summary>
        public Node GetNodeAtPosition(DirectoryNode directoryNode, int position)
        {
            if (directoryNode == null || position < 0 || directoryNode.ChildNodes.Count <= position)
                return null;

            return directoryNode.ChildNodes.ToArray()[position];
        }


        /// <summary>
        /// Given a node returns list with the node and it's surrounding siblings.
        /// List is empty if node is null or invalid.
        /// </summary>
        public List<string> GetNodeAndSiblingNodesDirDisplayNames(Node node)
        {
            // Copies the template so filling slots never alters m_emptyList.
            var returnList = m_emptyList.ToArray();

            if (node != null)
            {
                var centerPos = m_numSiblingsPerSideToDisplay;
                returnList[centerPos] = node.FileListDisplayName;

                var previousNode = node.PreviousNode;
                var nextNode = node.NextNode;
                // Walks outward one step per side at a time; a side that runs out of siblings
                // stays blank, so the selected node always sits in the centre slot.
                for (int i = 1; i <= m_numSiblingsPerSideToDisplay; i++)
                {
                    if (previousNode != null)
                    {
                        returnList[centerPos - i] = previousNode.FileListDisplayName;
                        previousNode = previousNode.PreviousNode;
                    }
                    if (nextNode != null)
                    {
                        returnList[centerPos + i] = nextNode.FileListDisplayName;
                        nextNode = nextNode.NextNode;
                    }
                }
            }

            return returnList.ToList();
        }


        /// <summary>
        /// Returns the position of the given node in the list of its sibling nodes.
        /// If invalid returns -1.
        /// </summary>
        public int GetPositionInSiblings(Node node)
        {
            // Returns -1 when the node has no parent or is not found among its parent's children.
            if (node?.ParentNode != null)
                return node.ParentNode.ChildNodes.ToList().FindIndex(n => n.Equals(node));

            return -1;
        }


        /// <summary>
        /// Returns the percentage position [0-100] that the given item is within the directory node's items.
        /// Returns 0 if invalid.
        /// </summary>
        public double GetPercentagePositionInDirectory(DirectoryNode node, int itemPosition)
        {
            var numItems = node?.ChildNodes.Count;

            // Position 0 falls through and reports 0 rather than one item's share. For later
            // items, e.g. position 4 of 10 gives (4+1)/10*100 = 50, and the last item gives 100.
            if (numItems.HasValue && numItems.Value > 0 && itemPosition > 0)
                return ((double)(itemPosition + 1) / numItems.Value) * 100;

            return 0;
        }


        /// <summary>
        /// With valid node and position, issue request to select item at specified position, and return True.
        /// Returns false if invalid..
        /// </summary>
        public bool RequestSelectItemInDirectory(DirectoryNode directoryNode, int itemIndex)
        {
            // Out-of-range or negative indices, including the -1 used for an empty directory,
            // select nothing.
            if (directoryNode != null && directoryNode.ChildNodes.Count > itemIndex && itemIndex >= 0)
            {
                directoryNode.ChildNodes[itemIndex].Select();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns reference to the parent node of the given node.
        /// Returns null if the parameter node or the parent node is null.
        /// </summary>
        public DirectoryNode GetParentNode(DirectoryNode dirNode) => dirNode?.ParentNode;


        /// <summary>
        /// Returns whether the currently browsed position is a preset file node with active confirm flag.
        /// </summary>
        public bool BrowsePositionNodeHasConfirmFlag(DirectoryNode dirNode, int currentBrowsePosition)
        {
            if (dirNode != null && dirNode.ChildNodes.Count > currentBrowsePosition && currentBrowsePosition >= 0)
            {
                var presetFileNode = dirNode.ChildNodes[currentBrowsePosition] as PresetFileNode;
                return presetFileNode != null && presetFileNode.IsConfirmedActive;
            }

            return false;
        }


        /// <summary>
        /// Returns topmost/root node by scanning parent nodes.
        /// </summary>
        public DirectoryNode GetRootDirectoryNode(DirectoryNode dirNode)
        {
            var rootNode = dirNode;
            // Expects a non-null start node; a null dirNode throws here.
            while (rootNode.ParentNode != null)
                rootNode = rootNode.ParentNode;

            return rootNode;
        }


        /// <summary>
        /// Walks the whole subtree so exactly the preset whose path matches is flagged, and every
        /// other preset is cleared.
        /// </summary>
        public void UpdateConfirmedSelectedPresetFile(DirectoryNode dirNode, string selectedPresetFilePath)
        {
            foreach (var childNode in dirNode.ChildNodes)
            {
                if (childNode is PresetFileNode presetFileNode)
                {
                    presetFileNode.IsConfirmedActive = Equals(selectedPresetFilePath, presetFileNode.Path);
                }

                if (childNode is DirectoryNode childDirectoryNode)
                {
                    UpdateConfirmedSelectedPresetFile(childDirectoryNode, selectedPresetFilePath);
                }
            }
        }


        /// <summary>
        /// Depth-first search; a match inside a subdirectory wins over a later sibling at this
        /// level. Only preset files are matched, never directories.
        /// </summary>
        public Node FindNodeByPath(DirectoryNode parentNode, string nodePath)
        {
            if (parentNode != null)
            {
                foreach (var childNode in parentNode.ChildNodes)
                {
                    if(childNode is DirectoryNode childDirNode)
                    {
                        var foundNode = FindNodeByPath(childDirNode, nodePath);
                        if (foundNode != null)
                            return foundNode;
                    }

                    if (childNode is PresetFileNode childPresetFileNode &&
                        Equals(childPresetFileNode.Path, nodePath))
                    {
                        return childPresetFileNode;
                    }
                }
            }

            return null;
        }




        /// <summary>
        /// Calls compacting function process subject to max name length value.
        /// </summary>
        public static string GetCompactedString(string inputStr, int maxLen)
        {
            // Strings already within maxLen are returned unchanged, so the compact call only sees
            // longer input.
            if (inputStr.Length <= maxLen)
                return inputStr;

            var otherStr = UtilsLib.StringHelperFunctions.Compact(inputStr, maxLen);
            // If compaction still overshoots, the result is cut to maxLen - 1 characters.
            return otherStr.Length > maxLen ? otherStr.Substring(0, maxLen - 1) : otherStr;
        }


        /// <summary>
        /// Returns a name that is compacted to an appropriate length for file list and has a " >" suffix.
        /// e.g. "XYZ1234512345... >".
        /// </summary>
        public static string GetFileListDisplayName(string name, int maxDisplayNameLen)
        {
            // How many characters should there be before the " >"?
            var maxNameChars = maxDisplayNameLen - 3;

            // Leaves three characters for the " >" suffix; e.g. a limit of 20 keeps at most 17
            // name characters.
            return name.Length > maxNameChars ? (GetCompactedString(name, maxNameChars) + " >") : (name + " >");
        }
    }
}
