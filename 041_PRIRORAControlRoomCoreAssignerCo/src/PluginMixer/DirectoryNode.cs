/*
 * Builds a tree of nodes in which each directory keeps an ordered list of children. Each added
 * child is linked to the sibling added before it, and a selection of any node is reported through
 * the event of the node passed in as root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public abstract class Node
    {
        public event EventHandler OnSelected;

        public DirectoryNode ParentNode { get; set; }
        protected Node RootNode { get; set; }
        public Node PreviousNode { get; set; }
        public Node NextNode { get; set; }

        public string DisplayName { get; protected set; }
        public string FileListDisplayName { get; protected set; }

        public string Path { get; protected set; }

        public void Select()
        {
            // Raises the root node's event rather than this node's, with this node as sender, so
            // one handler on the root hears selections anywhere in the tree. A node whose RootNode
            // is null does nothing.
            RootNode?.OnSelected?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DirectoryNode : Node
    {
        public List<Node> ChildNodes { get; }

        public DirectoryNode(string displayName, string path, Node rootNode, int maxDisplayNameLen)
        {
            ChildNodes = new List<Node>();
            Path = path;
            RootNode = rootNode;
            DisplayName = NodeDisplayUtil.GetCompactedString(displayName, maxDisplayNameLen);
            FileListDisplayName = NodeDisplayUtil.GetFileListDisplayName(displayName, maxDisplayNameLen);
        }

        public void AddChildNode(Node newNode)
        {
            // Only the old last child gets a new link. The new node's NextNode and the links
            // between earlier children stay as they were.
            if (ChildNodes.Count > 0)
            {
                var oldLastNode = ChildNodes.Last();
                oldLastNode.NextNode = newNode;
                newNode.PreviousNode = oldLastNode;
            }

            ChildNodes.Add(newNode);
            newNode.ParentNode = this;
        }
    }
}
