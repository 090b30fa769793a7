/*
 * Carries one snapshot of preset browser state to its listeners: the window of display names, the
 * current and parent directory names, a whole-number scroll percentage, and whether the centred
 * entry is the confirmed preset. The constructor sets every value once, and the properties expose
 * them read-only.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public class PresetBrowseDataChangeEventArgs : EventArgs
    {
        public PresetBrowseDataChangeEventArgs(List<string> displayList,
                                               string currentDir,
                                               string parentDir,
                                               int scrollPercent,
                                               bool confirmFlag)
        {
            DisplayList = displayList;
            CurrentDirectory = currentDir;
            ParentDirectory = parentDir;
            ScrollPercent = scrollPercent;
            ConfirmFlag = confirmFlag;
        }

        public List<string> DisplayList { get; }
        public string CurrentDirectory { get; }
        public string ParentDirectory { get; }
        public int ScrollPercent { get; }
        public bool ConfirmFlag { get; }
    }
}
