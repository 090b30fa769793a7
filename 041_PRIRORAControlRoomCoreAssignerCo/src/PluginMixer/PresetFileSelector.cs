/*
 * Connects a preset tree browser to assigner functions and controls for one hosted plugin type.
 * The constructor creates read-only functions for the display list, header, return string, confirm
 * LED and scroll percentage. It also creates functions for scroll, back and select input, plus
 * controls that bring preset XML in and send selected preset paths out. When the selected-plugin
 * control reports a plugin, the XML listener and preset setter controls are assigned to that
 * plugin's preset functions. Incoming XML then goes to the browser, whose state changes are pushed
 * through the read-only functions and whose selection requests go out through the setter control.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.PluginMixer
{
    public class PresetFileSelector : IPresetDisplayScroller
    {
        public FunctionId PresetDisplayListFuncId => m_displayListAssignerFunction.Id;


        private readonly HostedPluginType m_pluginType;
        /// <summary>
        /// Set at most once, through AssignBackToParentMenuAction. It runs when Back is pressed
        /// while the browser is already at its root.
        /// </summary>
        private Action m_backToParentMenuAction;

        private readonly ReadonlyStringListAssignerFunction m_displayListAssignerFunction;
        private readonly ReadonlyStringAssignerFunction m_returnStringAssignerFunction;
        private readonly ReadonlyStringAssignerFunction m_headerAreaStringAssignerFunction;
        private readonly ReadonlyLedAssignerFunction m_confirmFlagAssignerFunction;
        private readonly ReadonlyRealAssignerFunction m_scrollPercentageAssignerFunction;


        private readonly ControlId m_presetXmlDataListenerCtrlId;
        private readonly ControlId m_activePresetSetterCtrlId;
        private readonly EventAssignerControl m_activePresetSetterControl;

        private readonly PresetDirectoryTreeBrowser m_directoryTreeBrowser;





        public PresetFileSelector(HostedPluginType pluginType,
                                  AssignerRegularity regularity,
                                  int regular,
                                  int maxDisplayListLen,
                                  int maxDisplayEntryLen)
        {
            m_pluginType = pluginType;
            // The browser's window size is the display list length, which NodeDisplayUtil asserts
            // is odd.
            m_directoryTreeBrowser = new PresetDirectoryTreeBrowser(m_pluginType, maxDisplayListLen, maxDisplayEntryLen);
            m_directoryTreeBrowser.CurrentBrowseStateChanged += HandleCurrentBrowseStateChanged;
            m_directoryTreeBrowser.NewSelectedPresetPathRequested += HandleNewSelectedPresetPathRequested;

            const int baseOffset = 0;

            // Starts the display list as blanks of the same length as the browser window, so
            // listeners see a full-size list before any data arrives.
            var emptyStringList = Enumerable.Repeat(string.Empty, maxDisplayListLen).ToList();
            var initDisplayList = new StringListValueEventArgs(emptyStringList);
            var displayListFunctionId = new FunctionId($"PresetDisplayList.{m_pluginType}", regularity, regular, baseOffset);
            m_displayListAssignerFunction = new ReadonlyStringListAssignerFunction(displayListFunctionId, initDisplayList);

            m_returnStringAssignerFunction = new ReadonlyStringAssignerFunction($"ReturnString.{m_pluginType}", regularity, regular, baseOffset, string.Empty);

            m_headerAreaStringAssignerFunction = new ReadonlyStringAssignerFunction($"HeaderString.{m_pluginType}", regularity, regular, baseOffset, string.Empty);

            m_confirmFlagAssignerFunction = new ReadonlyLedAssignerFunction($"ConfirmFlag.{m_pluginType}", regularity, regular, baseOffset, LedValueEventArgs.Off);

            m_scrollPercentageAssignerFunction = new ReadonlyRealAssignerFunction($"ScrollPercentage.{m_pluginType}",
                                                                                  regularity,
                                                                                  regular,
                                                                                  baseOffset,
                                                                                  DisplayAs.Percentage,
                                                                                  0,
                                                                                  minValue: 0,
                                                                                  maxValue: 100);


            var presetsScrollFunctionId = new FunctionId($"PresetScrollDelta.{m_pluginType}", regularity, regular, baseOffset);
            // The instance is not stored here. It keeps this object as its IPresetDisplayScroller
            // and forwards nonzero scroll deltas to ScrollDisplayList.
            new PresetsScrollFunction(presetsScrollFunctionId, this);


            new EventSwitchAssignerFunction($"NavigateBack.{m_pluginType}",
                                            regularity,
                                            regular,
                                            baseOffset,
                                            new[] { "BACK", "Navigate Back" },
                                            BackInputAction,
                                            LedStatus.Off);

            new EventSwitchAssignerFunction($"SelectConfirm.{m_pluginType}",
                                            regularity,
                                            regular,
                                            baseOffset,
                                            new[] { "SEL", "Select Preset" },
                                            ConfirmSelectionAction,
                                            LedStatus.Off);


            // Listens for preset XML. It stays unbound until CurSelPluginCtrlOnDisplayChanged
            // assigns it to a plugin's PresetList function.
            m_presetXmlDataListenerCtrlId = new ControlId($"PresetXmlListener.{m_pluginType}", regularity, regular, baseOffset);
            var activePresetXmlDataListenerControl = new EventAssignerControl(m_presetXmlDataListenerCtrlId);
            // Register for new preset data and UX feedback
            activePresetXmlDataListenerControl.DisplayChanged += XmlDataCtrlOnDisplayChanged;
            // Invalid output is treated like empty XML, which resets the browser to its
            // placeholder root.
            activePresetXmlDataListenerControl.PrepareChanged += XmlCtrlOnPrepareChanged;

            // Carries chosen preset paths out. It is assigned to the PresetSelection function of
            // the currently selected plugin.
            m_activePresetSetterCtrlId = new ControlId($"SetActivePreset.{m_pluginType}", regularity, regular, baseOffset);
            m_activePresetSetterControl = new EventAssignerControl(m_activePresetSetterCtrlId);


            var curSelPluginCtrlId = new ControlId($"CurrentSelPlugin.{m_pluginType}", regularity, regular, baseOffset);
            var curSelPluginCtrl = new EventAssignerControl(curSelPluginCtrlId);
            curSelPluginCtrl.DisplayChanged += CurSelPluginCtrlOnDisplayChanged;
            var selfFunctionId = new FunctionId($"SelectedPlugin.{pluginType}", AssignerRegularity.Preset);
            // Binds the selected-plugin control to this plugin type's SelectedPlugin function, so
            // its display changes reach CurSelPluginCtrlOnDisplayChanged.
            Assigner.TheAssigner.AssignById(curSelPluginCtrlId, selfFunctionId);
        }


        public void AssignBackToParentMenuAction(Action backToParentMenuAction)
        {
            // Asserts that the action is assigned only once.
            PriroraAssert.Assert(m_backToParentMenuAction == null);
            m_backToParentMenuAction = backToParentMenuAction;
        }

        private void ConfirmSelectionAction(EventSwitchAssignerFunction func, SwitchValueEventArgs e)
        {
            if (e != null)
            {
                var switchValueEvent = e;
                var isSwitchDown = switchValueEvent.SwitchValue == SwitchEventType.On;

                // The LED mirrors the switch: on while pressed and off on release.
                func.SendToDisplays(isSwitchDown ? LedValueEventArgs.On : LedValueEventArgs.Off);

                // The selection happens on press only, so a release does not select a second time.
                if (isSwitchDown)
                    m_directoryTreeBrowser.SelectItemAtWindowCentre();
            }
        }

        private void BackInputAction(EventSwitchAssignerFunction func, SwitchValueEventArgs e)
        {
            if (e != null)
            {
                var switchValueEvent = e;
                var isSwitchDown = switchValueEvent.SwitchValue == SwitchEventType.On;

                var returnedToParentDirectory = false;
                if (isSwitchDown)
                {
                    // On press, the browser goes up one level if it can. At the root, the parent
                    // menu action runs instead.
                    returnedToParentDirectory = m_directoryTreeBrowser.ReturnToNextDirectoryLevel();
                    if(!returnedToParentDirectory)
                        m_backToParentMenuAction?.Invoke();
                }

                // The LED lights only for a press that actually moved up a directory. Release, or
                // a press that left the menu, turns it off.
                func.SendToDisplays((isSwitchDown && returnedToParentDirectory) ? LedValueEventArgs.On : LedValueEventArgs.Off);
            }
        }



        #region DisplayScroller

        void IPresetDisplayScroller.ScrollDisplayList(int scrollAmount)
        {
            m_directoryTreeBrowser.ScrollDisplayNavigationWindow(scrollAmount);
        }

        #endregion



        private void HandleCurrentBrowseStateChanged(object sender, PresetBrowseDataChangeEventArgs e)
        {
            m_displayListAssignerFunction.SendValue(e.DisplayList);
            m_headerAreaStringAssignerFunction.SendValue(e.CurrentDirectory);
            // A blank parent name means the browser is at the root, so the return string shows
            // PRESETS instead.
            var parentDirDisplayValue = string.IsNullOrWhiteSpace(e.ParentDirectory) ? "PRESETS" : e.ParentDirectory;
            m_returnStringAssignerFunction.SendValue(parentDirDisplayValue);

            var confirmFlagLedStatus = e.ConfirmFlag ? LedStatus.On : LedStatus.Off;
            m_confirmFlagAssignerFunction.SendLedStatusToDisplays(confirmFlagLedStatus);

            // The percentage has already been truncated to an int in the 0 to 100 range, which
            // matches the function's limits.
            m_scrollPercentageAssignerFunction.SendValue(e.ScrollPercent);
        }


        private void HandleNewSelectedPresetPathRequested(object sender, TextValueEventArgs e)
        {
            // Only non-blank paths are forwarded to the preset setter control.
            if (!string.IsNullOrWhiteSpace(e.TxtValue))
            {
                m_activePresetSetterControl.Send(e);
            }
        }


        private void CurSelPluginCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is RegularityRegularValueEventArgs regularityRegularEventArgs)
            {
                // A set value binds both controls to the preset functions of the reported plugin.
                // NotSet unbinds them to NoFunctionId, so neither XML input nor selection output
                // stays connected to the previous plugin.
                if (!regularityRegularEventArgs.Equals(RegularityRegularValueEventArgs.NotSet))
                {
                    var regularity = regularityRegularEventArgs.Regularity;
                    var regular = regularityRegularEventArgs.Regular;

                    var presetPresetId = new FunctionId("PresetSelection", regularity, regular);
                    Assigner.TheAssigner.AssignById(m_activePresetSetterCtrlId, presetPresetId);

                    var xmlPresetId = new FunctionId("PresetList", regularity, regular);
                    Assigner.TheAssigner.AssignById(m_presetXmlDataListenerCtrlId, xmlPresetId);
                }
                else
                {
                    Assigner.TheAssigner.AssignById(m_activePresetSetterCtrlId, CommonFunctionIds.NoFunctionId);
                    Assigner.TheAssigner.AssignById(m_presetXmlDataListenerCtrlId, CommonFunctionIds.NoFunctionId);
                }
            }
        }


        private void XmlDataCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            var xmlData = e as TextValueEventArgs;
            // A value that is not text is treated as empty XML. The browser then resets to its
            // placeholder root.
            var newXmlString = xmlData != null ? xmlData.TxtValue : string.Empty;

            m_directoryTreeBrowser.SetNewXmlDirectoryTreeData(newXmlString);
        }


        private void XmlCtrlOnPrepareChanged(object sender, PrepareEventArgs e)
        {
            if (e.OutputValid == OutputValidity.OutputNotValid)
            {
                m_directoryTreeBrowser.SetNewXmlDirectoryTreeData(string.Empty);
            }
        }

    }
}
