/*
 * Keeps the navigation state for a preset tree that arrives as XML and reports that state as
 * display data. SetNewXmlDirectoryTreeData parses the XML and rebuilds the node tree only when the
 * list content changed. It also tracks the selected preset path, and blank or invalid input resets
 * the browser to a placeholder root. The current directory and centred position are shared by the
 * scroll, select, back and data-update paths, and each change to them is followed by
 * GenerateBrowseInformation, which raises CurrentBrowseStateChanged. Selecting a directory node
 * enters it, while selecting a preset file only raises NewSelectedPresetPathRequested.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public class PresetDirectoryTreeBrowser
    {
        public event EventHandler<PresetBrowseDataChangeEventArgs> CurrentBrowseStateChanged;
        public event EventHandler<TextValueEventArgs> NewSelectedPresetPathRequested;


        private readonly string m_hostedPluginTypeName;

        private DirectoryNode m_currentBrowseDirectory;
        private DirectoryNode m_currentRootDirectoryNode;
        /// <summary>
        /// Index of the centred entry in the current directory. A value of -1 means there is none:
        /// the display helpers then give an empty window, zero percent and no confirm flag.
        /// </summary>
        private int m_currentBrowsePosition = -1;
        /// <summary>
        /// The selected path read from the last XML. Each update compares against it to decide
        /// whether the confirmed-preset flags must be refreshed.
        /// </summary>
        private string m_currentSelectedPresetPath;

        private readonly NodeDisplayUtil m_nodeDisplayUtil;
        private readonly XDocumentUtil m_xDocumentUtil;
        /// <summary>
        /// The previous document, compared node by node with the next one to decide whether the
        /// tree must be rebuilt.
        /// </summary>
        private XDocument m_currentPresetXDocFromPlugin;


        public PresetDirectoryTreeBrowser(HostedPluginType pluginType, int displayNavWindowsSize, int maxFileEntryDisplayLen)
        {
            m_hostedPluginTypeName = pluginType.GetUpperCaseDescriptionString();
            m_nodeDisplayUtil = new NodeDisplayUtil(displayNavWindowsSize);

            m_xDocumentUtil = new XDocumentUtil(maxFileEntryDisplayLen);
        }


        /// <summary>
        /// Process new XML data with structure: <PresetTree/>
        /// </summary>
        public void SetNewXmlDirectoryTreeData(string xmlString)
        {
            XDocument newXDocument = null;
            XElement newPresetListRootAndChildren = null;
            if (!string.IsNullOrWhiteSpace(xmlString))
            {
                newXDocument = m_xDocumentUtil.GetFirstXmlNodeFromXmlString(xmlString);
                newPresetListRootAndChildren = m_xDocumentUtil.GetValidPresetListXElement(newXDocument);
            }

            var newSelectedPresetData = false;
            var newPresetListData = false;

            if (newPresetListRootAndChildren != null)
            {
                // Both documents are flattened into node arrays. A different count alone is enough
                // to treat the list as new.
                var nodeCount = newXDocument.DescendantNodes().ToArray();
                var prevXDocCount = (m_currentPresetXDocFromPlugin == null ? Array.Empty<XElement>() : m_currentPresetXDocFromPlugin.DescendantNodes()).ToArray();
                if (nodeCount.Length == prevXDocCount.Length)
                {
                    // Starting at 1 skips the first node. When that node is the root element, a
                    // change only in the root's attributes, such as the selected path read below,
                    // does not by itself force a rebuild.
                    for (int i = 1; i < nodeCount.Length; i++)
                    {
                        if (!XNode.DeepEquals(nodeCount[i], prevXDocCount[i]))
                        {
                            newPresetListData = true;
                        }
                    }
                }
                else
                {
                    newPresetListData = true;
                }

                // Stays null when only the selected path changed. UpdateFromNewData passes it on
                // only when the list itself changed.
                DirectoryNode newDirectoryNodeData = null;
                if (newPresetListData)
                {
                    newDirectoryNodeData = m_xDocumentUtil.GenerateNodesFromPresetListXElement(newPresetListRootAndChildren, m_hostedPluginTypeName);
                    SetRootNode(newDirectoryNodeData);
                }


                // Read on every valid update, even when the list is unchanged, so a new selection
                // alone still refreshes the confirmed flags and the display.
                var newSelectedPresetPath = m_xDocumentUtil.GetSelectedPresetPathAttribute(newXDocument.Root);
                if (m_currentSelectedPresetPath != newSelectedPresetPath)
                {
                    m_currentSelectedPresetPath = newSelectedPresetPath;
                    newSelectedPresetData = true;
                }

                if (newPresetListData || newSelectedPresetData)
                {
                    UpdateFromNewData(newPresetListData, newSelectedPresetData, newDirectoryNodeData);
                }
            }
            else
            {
                // Reset display with default root node
                var rootNode = new DirectoryNode("NO SELECTION", m_hostedPluginTypeName, null, m_xDocumentUtil.MaxFileEntryDisplayLen);
                // Placeholder root with no children. Entering it leaves the position at -1, so
                // listeners receive an empty window with the name NO SELECTION.
                SetRootNode(rootNode);
                m_currentBrowseDirectory = rootNode;

                SelectNewDirectoryNode(m_currentBrowseDirectory);
            }

            // When the input was blank this stores null. The next valid document then always
            // counts as new list data, because its node count differs from zero.
            m_currentPresetXDocFromPlugin = newXDocument;
        }


        /// <summary>
        /// Only the root's OnSelected is subscribed. The old root is unsubscribed first, so a
        /// replaced tree no longer triggers NodeOnSelected.
        /// </summary>
        private void SetRootNode(DirectoryNode rootDirNode)
        {
            if (m_currentRootDirectoryNode != null)
            {
                m_currentRootDirectoryNode.OnSelected -= NodeOnSelected;
                m_currentRootDirectoryNode = null;
            }

            if (rootDirNode != null)
            {
                m_currentRootDirectoryNode = rootDirNode;
                m_currentRootDirectoryNode.OnSelected += NodeOnSelected;
            }
        }


        /// <summary>
        /// Method generates all the visual navigation windows data again.
        /// </summary>
        private void UpdateFromNewData(bool newPresetListData, bool newSelectedPresetData, DirectoryNode newDirNode)
        {
            // Order matters here. Navigation must move into the new tree first, because
            // UpdatePresetSelectionIndication finds the root by walking up from the current browse
            // directory.
            if (newPresetListData)
            {
                UpdateNavigationStateWithNewData(newDirNode);
            }

            if (newSelectedPresetData || newPresetListData)
            {
                UpdatePresetSelectionIndication();
            }

            GenerateBrowseInformation();
        }


        /// <summary>
        /// Updates current browse directory and browse position, migrating from previous data if possible.
        /// </summary>
        private void UpdateNavigationStateWithNewData(DirectoryNode newDirNode)
        {
            var currentBrowseDirectory = m_currentBrowseDirectory;
            // The node now centred in the old tree. Its path is the key used to keep the same
            // place in the new tree.
            var currentSelectedNode = m_nodeDisplayUtil.GetNodeAtPosition(currentBrowseDirectory, m_currentBrowsePosition);
            var currentSelectedNodePath = currentSelectedNode != null ? currentSelectedNode.Path : string.Empty;

            // FindNodeByPath matches only preset files. If a directory was centred, or the file is
            // gone, the code falls back to the root below.
            var sameNodePresenceInNewData = m_nodeDisplayUtil.FindNodeByPath(newDirNode, currentSelectedNodePath);

            if (sameNodePresenceInNewData?.ParentNode != null)
            {
                // Restore directory position to the parent node of that selected node
                var positionInSibling = m_nodeDisplayUtil.GetPositionInSiblings(sameNodePresenceInNewData);

                m_currentBrowseDirectory = sameNodePresenceInNewData.ParentNode;
                m_currentBrowsePosition = positionInSibling;
            }
            else
            {
                // Failing that, simply reset directory and position to root node.
                m_currentBrowseDirectory = newDirNode;
                // Position 0 is used even for an empty root. GetNodeAtPosition then returns null
                // and the window stays empty.
                m_currentBrowsePosition = 0;
            }
        }


        private void UpdatePresetSelectionIndication()
        {
            // The first valid data always rebuilds the tree and sets the browse directory, so this
            // walk starts from a node in the current tree.
            var rootNode = m_nodeDisplayUtil.GetRootDirectoryNode(m_currentBrowseDirectory);

            // Sets IsConfirmedActive on each preset file in the whole tree, so that only files
            // whose path equals the selected path are marked.
            m_nodeDisplayUtil.UpdateConfirmedSelectedPresetFile(rootNode, m_currentSelectedPresetPath);
        }



        private void GenerateBrowseInformation()
        {
            var directoryDisplayList = m_nodeDisplayUtil.GenerateDirectoryDisplayList(m_currentBrowseDirectory, m_currentBrowsePosition);
            var currentDirDisplayName = m_nodeDisplayUtil.GetDisplayName(m_currentBrowseDirectory);
            var parentDirDisplayName = m_nodeDisplayUtil.GetParentDirDisplayName(m_currentBrowseDirectory);
            // The value is (position + 1) / count × 100, except that position 0 gives 0. For
            // example, with 3 items and position 1 it is 66.67, which the cast below truncates to
            // 66.
            var percentagePositionInDirectory = m_nodeDisplayUtil.GetPercentagePositionInDirectory(m_currentBrowseDirectory, m_currentBrowsePosition);
            var currentPositionHasConfirmFlag =
                m_nodeDisplayUtil.BrowsePositionNodeHasConfirmFlag(m_currentBrowseDirectory, m_currentBrowsePosition);

            CurrentBrowseStateChanged?.Invoke(this,
                                              new PresetBrowseDataChangeEventArgs(
                                                  directoryDisplayList,
                                                  currentDirDisplayName,
                                                  parentDirDisplayName,
                                                  (int)percentagePositionInDirectory,
                                                  currentPositionHasConfirmFlag));
        }


        public void ScrollDisplayNavigationWindow(int scrollAmount)
        {
            if (m_currentBrowseDirectory != null)
            {
                // Last valid index. For an empty directory this is -1, so the clamp below keeps
                // the position at -1 and no event is raised.
                var numItems = m_currentBrowseDirectory.ChildNodes.Count - 1;
                var scrolledPosition = (m_currentBrowsePosition + scrollAmount);

                // Clamps instead of wrapping. For example, with 5 children, position 3 and a
                // scroll of +4, the result is 7, which is clamped to 4.
                if (scrolledPosition > numItems)
                    scrolledPosition = numItems;
                else if (scrolledPosition < 0)
                    scrolledPosition = 0;

                // Listeners are notified only when the position actually moved, so scrolling
                // against either end produces no event.
                if (scrolledPosition != m_currentBrowsePosition)
                {
                    m_currentBrowsePosition = scrolledPosition;
                    GenerateBrowseInformation();
                }
            }
        }


        public void SelectItemAtWindowCentre()
        {
            // Does nothing when the position is outside the current directory, such as -1 in an
            // empty one.
            m_nodeDisplayUtil.RequestSelectItemInDirectory(m_currentBrowseDirectory, m_currentBrowsePosition);
        }


        /// <summary>
        /// Returns false at the root, which lets the caller hand control back to its own parent
        /// menu.
        /// </summary>
        public bool ReturnToNextDirectoryLevel()
        {
            var parentNode = m_nodeDisplayUtil.GetParentNode(m_currentBrowseDirectory);

            if (parentNode != null)
            {
                SelectNewDirectoryNode(parentNode);
                return true;
            }

            return false;
        }


        /// <summary>
        /// A directory selection changes the browse state at once. A preset file selection only
        /// requests the new path; the confirmed flag changes only when XML with that path arrives.
        /// </summary>
        private void NodeOnSelected(object sender, EventArgs e)
        {
            if (sender is DirectoryNode dirNode)
            {
                SelectNewDirectoryNode(dirNode);
            }

            if (sender is PresetFileNode presetFileNode)
            {
                NewSelectedPresetPathRequested?.Invoke(this, new TextValueEventArgs(presetFileNode.Path));
            }
        }


        private void SelectNewDirectoryNode(DirectoryNode dirNode)
        {
            m_currentBrowseDirectory = dirNode;
            var firstNode = m_currentBrowseDirectory.ChildNodes.FirstOrDefault();
            // Gives 0 when the directory has children and -1 when it is empty.
            m_currentBrowsePosition = m_nodeDisplayUtil.GetPositionInSiblings(firstNode);

            GenerateBrowseInformation();
        }
    }
}
