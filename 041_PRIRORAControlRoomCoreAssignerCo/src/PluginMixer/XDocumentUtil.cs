/*
 * Parses preset-list XML text and turns a PRESET_LIST element into a tree of directory and preset
 * file nodes. GetValidPresetListXElement checks the parsed root, GetSelectedPresetPathAttribute
 * reads the selected preset path from the root's first attribute, and
 * GenerateNodesFromPresetListXElement builds the tree from the root's children. Parse failures and
 * unknown or incomplete elements are traced as errors instead of thrown, so bad input yields null
 * or skipped entries.
 */
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public class XDocumentUtil
    {
        /// <summary>
        /// This length is passed to every node created, both directories and files.
        /// </summary>
        public XDocumentUtil(int maxFileDisplayLen) => MaxFileEntryDisplayLen = maxFileDisplayLen;

        public int MaxFileEntryDisplayLen { get; }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(XDocumentUtil));

        private const string PriroraPresetListTag = "PRESET_LIST";
        private const string PriroraPresetFileTag = "PRIRORA_PRESET";
        private const string PriroraPresetDirTag = "PRESET_GROUP";
        private const string PriroraUnofficialPresetDirTag = "PRESET_DIRECTORY";

        private const string SelectedPresetFileAttr = "SelectedPresetFile";
        private const string PresetNameAttr = "PresetName";
        private const string PresetFileAttr = "PresetFile";
        private const string PresetGroupNameAttr = "PresetGroupName";
        private const string PresetDirNameAttr = "PresetDirName";

        public XDocument GetFirstXmlNodeFromXmlString(string xmlString)
        {
            try
            {
                // Any parse exception, including one for null text, is traced, and null is
                // returned.
                return XDocument.Parse(xmlString);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(GetFirstXmlNodeFromXmlString)} threw {ex}");
            }

            return null;
        }

        public DirectoryNode GenerateNodesFromPresetListXElement(XElement parentElement, string topLevelDirName)
        {
            // The root's name and path are both topLevelDirName, and it has no parent; a null
            // element gives this root with no children.
            var topLevelGroupDirectoryNode = new DirectoryNode(topLevelDirName, topLevelDirName, null, MaxFileEntryDisplayLen);
            if (parentElement != null)
            {
                // Only element children are used; text and comment nodes are dropped.
                var childElements = parentElement.Nodes().OfType<XElement>().ToList();

                AddChildNodesToParent(topLevelGroupDirectoryNode, topLevelGroupDirectoryNode, childElements);
            }

            return topLevelGroupDirectoryNode;
        }

        /// <summary>
        /// Walks the elements depth-first and adds each one as a child of parentDirNode.
        /// rootDirNode is passed down unchanged to every level and handed to each new node. Tags
        /// are matched on their local name, case-sensitively.
        /// </summary>
        private void AddChildNodesToParent(DirectoryNode rootDirNode, DirectoryNode parentDirNode, List<XElement> xElementList)
        {
            foreach (var xElement in xElementList)
            {
                if (xElement.Name.LocalName.Equals(PriroraPresetFileTag, StringComparison.Ordinal))
                {
                    var presetNameAttribute = xElement.Attribute(PresetNameAttr);
                    var presetFileAttribute = xElement.Attribute(PresetFileAttr);

                    // A preset needs both PresetName and PresetFile; otherwise it is traced and
                    // skipped.
                    if (presetNameAttribute is not null && presetFileAttribute is not null)
                    {
                        var presetFileNode = new PresetFileNode(presetNameAttribute.Value, presetFileAttribute.Value, rootDirNode, MaxFileEntryDisplayLen);
                        parentDirNode.AddChildNode(presetFileNode);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(AddChildNodesToParent)} could not validate XML for {PriroraPresetFileTag}");
                    }
                }
                else if (xElement.Name.LocalName.Equals(PriroraPresetDirTag, StringComparison.Ordinal))
                {
                    var groupNameAttribute = xElement.Attribute(PresetGroupNameAttr);
                    // A group without PresetGroupName is skipped silently, along with everything
                    // inside it.
                    if (groupNameAttribute is not null)
                    {
                        // A child's path joins the parent's Path and the name with a slash: a
                        // parent Path of "User" and a group "Drums" give "User/Drums".
                        var childDirNode = new DirectoryNode(groupNameAttribute.Value, $"{parentDirNode.Path}/{groupNameAttribute.Value}", rootDirNode, MaxFileEntryDisplayLen);
                        parentDirNode.AddChildNode(childDirNode);

                        var subDirXEleList = xElement.Nodes().OfType<XElement>().ToList();
                        if (subDirXEleList.Count > 0)
                        {
                            AddChildNodesToParent(rootDirNode, childDirNode, subDirXEleList);
                        }
                    }
                }
                else if (xElement.Name.LocalName.Equals(PriroraUnofficialPresetDirTag, StringComparison.Ordinal))
                {
                    // Handled like a group, but named by PresetDirName; a directory without that
                    // attribute is skipped silently, along with its contents.
                    var dirNameAttribute = xElement.Attribute(PresetDirNameAttr);
                    if (dirNameAttribute is not null)
                    {
                        var childDirNode = new DirectoryNode(dirNameAttribute.Value, $"{parentDirNode.Path}/{dirNameAttribute.Value}", rootDirNode, MaxFileEntryDisplayLen);
                        parentDirNode.AddChildNode(childDirNode);

                        var subDirXEleList = xElement.Nodes().OfType<XElement>().ToList();
                        if (subDirXEleList.Count > 0)
                        {
                            AddChildNodesToParent(rootDirNode, childDirNode, subDirXEleList);
                        }
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(AddChildNodesToParent)} bad {nameof(XElement)} {xElement}");
                }
            }
        }

        public XElement GetValidPresetListXElement(XDocument document)
        {
            var rootXElement = document?.Root;
            // The root must carry at least one attribute, at least one child element and the local
            // name PRESET_LIST. A null document or any other root gives null.
            if (rootXElement?.HasAttributes is true && rootXElement.HasElements && rootXElement.Name.LocalName.Equals(PriroraPresetListTag, StringComparison.Ordinal))
            {
                return rootXElement;
            }

            return null;
        }

        public string GetSelectedPresetPathAttribute(XElement element)
        {
            // Only the first attribute is checked, so SelectedPresetFile is found only when it
            // comes first on the element; a null element gives null.
            if (element is not null && element.FirstAttribute.Name.LocalName.Equals(SelectedPresetFileAttr, StringComparison.Ordinal))
            {
                return element.FirstAttribute.Value;
            }

            return null;
        }

    }
}
