/*
 * Builds the home page's view-model state from assigner events. A tile list event rebuilds the
 * NucleusX and unordered device view models and their counts, a firmware version event annotates
 * those devices and produces a system log text, and the out-of-date flags are copied into
 * properties. Tile display order is translated both ways between the GUI's 1-based positions in
 * the connected NucleusX serial list and a list of serial numbers exchanged over a scoped control.
 * The constructor wires the fixed-name listeners, and LoadInScope must be called afterwards to
 * create the scoped order control and build the child assigner controls. A shared lock serialises
 * device list rebuilds and firmware annotation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.GuiManager;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class HomePageViewModel : LgxViewModel.LgxViewModel
    {
        #region constructors & destructors

        /// <summary>
        /// Creates every collection and property before the assigner listeners are wired, so the
        /// handlers below find non-null state. Registration names such as "CoreOutOfDate" differ
        /// from the field names, so anything bound to these properties goes by the string, not the
        /// field.
        /// </summary>
        public HomePageViewModel()
        {
            m_nucleusXDevices = new Collection<DeviceStatusViewModel>();
            m_unorderedDevices = new Collection<DeviceStatusViewModel>();
            m_numNucleusXDevices = new LgxProperty<int>();
            m_numUf1Devices = new LgxProperty<int>();
            m_isPrirora12Connected = new LgxProperty<bool>();
            m_numUnorderedDevices = new LgxProperty<int>();
            m_systemLogInformation = new LgxProperty<string>();
            m_isTileFirmwareUpdateRequired = new LgxProperty<bool>();
            m_coreOutOfDateFromPlugin = new LgxProperty<bool>();
            m_pluginsOutOfDateFromCore = new LgxProperty<bool>();
            m_connectedNucleusXTileSerialNumbers = new List<string>();
            m_tileSerialNumberDisplayOrder = new List<string>();
            m_lock = new object();

            AddProperty(m_numNucleusXDevices, "NumNucleusXDevices");
            AddProperty(m_numUf1Devices, "NumUf1Devices");
            AddProperty(m_isPrirora12Connected, "IsPrirora12Connected");
            AddProperty(m_numUnorderedDevices, "NumUnorderedDevices");

            AddChildViewModel(FirmwareUpdater = new FirmwareUpdateAssignerControlViewModel(), "FirmwareUpdater");
            AddChildViewModel(TileIdentifier = new TileIdentifyAssignerControlViewModel(), "TileIdentifier");

            AddProperty(TileOrder = new LgxPropertyIntArray(), "TileOrder");
            // Requests to set TileOrder are routed to SetTileOrderDelegate, which turns the GUI's
            // positions into serial numbers and sends them out.
            TileOrder.RequestSetDelegate += SetTileOrderDelegate;

            AddChildViewModel(VersionUpdater = new VersionUpdaterViewModel(), "VersionUpdater");
            AddChildViewModel(ExportReport = new ExportReportViewModel(), "ExportReport");
            AddChildViewModel(AboutPopup = new AboutPopupViewModel(), "AboutPopup");
            AddChildViewModel(CalibrationPopup = new UC1CalibrationViewModel(), "CalibrationPopup");
            AddChildViewModel(TileScreenSaverEnabled = new LgxSwitchLedAssignerControlViewModel(), "TileScreenSaverEnabled");
            AddChildViewModel(ScreenSaverTime = new LgxRealAssignerControlViewModel(5), "ScreenSaverTime");
            AddChildViewModel(InstallUSBAudioDriver = new LgxSwitchLedAssignerControlViewModel(), "InstallUSBAudioDriver");

            AddProperty(m_numDevices = new LgxProperty<int>(), "NumDevices");
            AddProperty(m_systemLogInformation, "SystemLogInformation");
            AddProperty(m_isTileFirmwareUpdateRequired, "IsTileFirmwareUpdateRequired");
            AddProperty(m_coreOutOfDateFromPlugin, "CoreOutOfDate");
            AddProperty(m_pluginsOutOfDateFromCore, "PluginsOutOfDate");

            // These helper controls are assigned by fixed name rather than by scope, so they
            // receive tile, firmware and out-of-date updates from construction onward, before
            // LoadInScope runs.
            AutoEventAssignerControl tileInfoHelperCtrl = new AutoEventAssignerControl("HomePageTileInfoHelperCtrl", AssignerRegularity.NotSet, 0, 0);
            tileInfoHelperCtrl.DisplayChanged += TileInformationControlDisplayChanged;
            Assigner.TheAssigner.AssignByName(tileInfoHelperCtrl, "Tile Information", AssignerRegularity.NotSet, 0, 0);

            AutoEventAssignerControl firmwareVersionHelperCtrl = new AutoEventAssignerControl("HomePageFirmwareVersionHelperCtrl", AssignerRegularity.NotSet, 0, 0);
            firmwareVersionHelperCtrl.DisplayChanged += FirmwareVersionControlDisplayChangedEventHandler;
            Assigner.TheAssigner.AssignByName(firmwareVersionHelperCtrl, "TileFirmwareVersionData", AssignerRegularity.NotSet, 0, 0);

            AutoEventAssignerControl coreOoDCtrl = new AutoEventAssignerControl("CoreOutOfDate", AssignerRegularity.PerConsole, 0, 0);
            coreOoDCtrl.DisplayChanged += CoreOutOfDateCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignByName(coreOoDCtrl, "CoreOutOfDate", AssignerRegularity.PerConsole, 0, 0);

            AutoEventAssignerControl pluginOoDCtrl = new AutoEventAssignerControl("PluginsOutOfDate", AssignerRegularity.PerConsole, 0, 0);
            pluginOoDCtrl.DisplayChanged += PluginsOutOfDateCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignByName(pluginOoDCtrl, "PluginsOutOfDate", AssignerRegularity.PerConsole, 0, 0);

            // Losing the local GUI connection cancels any tile identification in progress, so a
            // tile is not left identifying.
            GuiCommsStarter.LocalGuiConnectionLost += HandleLocalGuiConnectionLost;
        }

        #endregion

        #region methods

        /// <summary>
        /// Only BoolValueEventArgs update the flag. Any other event type is ignored and the last
        /// value stays.
        /// </summary>
        private void PluginsOutOfDateCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is BoolValueEventArgs boolArgs)
            {
                m_pluginsOutOfDateFromCore.SetValue(boolArgs.BoolValue);
            }
        }

        /// <summary>
        /// Follows the same rule as the plugins handler and feeds the property registered as
        /// "CoreOutOfDate".
        /// </summary>
        private void CoreOutOfDateCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is BoolValueEventArgs boolArgs)
            {
                m_coreOutOfDateFromPlugin.SetValue(boolArgs.BoolValue);
            }
        }

        /// <summary>
        /// Must run after construction. Until it does, m_tileSerialNumberOrderControl is null, so
        /// GUI order requests are dropped by the null-conditional Send and no display order is
        /// received. Each child control is built under the given scope with its own name, and the
        /// calibration popup gets a sub-scope.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            m_tileSerialNumberOrderControl = new EventAssignerControl(scope.ToControlId("TileSerialNumberOrder"));
            m_tileSerialNumberOrderControl.DisplayChanged += TileSerialNumberOrderDisplayChanged;

            FirmwareUpdater.BuildAssignerControl(scope, "FirmwareUpdater");
            TileIdentifier.BuildAssignerControl(scope, "TileIdentifier");
            TileScreenSaverEnabled.BuildAssignerControl(scope, "TileScreenSaverEnabled");
            ScreenSaverTime.BuildAssignerControl(scope, "ScreenSaverTime");
            InstallUSBAudioDriver.BuildAssignerControl(scope, "InstallUSBAudioDriver");
            CalibrationPopup.LoadInScope(scope.AppendName("CalibrationPopup"));
        }

        /// <summary>
        /// Stores the display order as a list of serial numbers and recomputes the GUI's integer
        /// TileOrder from it. Events of other types are logged as errors and leave the stored order
        /// unchanged.
        /// </summary>
        private void TileSerialNumberOrderDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is StringListValueEventArgs stringListArgs)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "Received serial number order for display: {0}", stringListArgs.StringListValue.AsString(false, false, " "));
                m_tileSerialNumberDisplayOrder = stringListArgs.StringListValue;
                UpdateTileOrder();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "Received serial number order of type {0}, require StringList", e.GetType());
            }
        }

        /// <summary>
        /// Rebuilds all device view models from scratch on every tile list event. The old ones are
        /// unregistered and cleared before the new ones register at paths such as
        /// NucleusXDevices[0]. Tiles not present and types outside the listed cases are skipped.
        /// Example: present tiles NucleusX, NucleusX, UF1, Prirora12 give NucleusXDevices[0..1] and
        /// UnorderedDevices[0..1], with NumDevices 4, NumUf1Devices 1, NumUnorderedDevices 2 and
        /// IsPrirora12Connected true.
        /// </summary>
        private void TileInformationControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is TileListValueEventArgs tileListValueEventArgs)
            {
                lock (m_lock)
                {
                    int numTiles = tileListValueEventArgs.TileList.Count;
                    int numNucleusXTiles = 0;
                    int numUf1Tiles = 0;
                    bool prirora12Connected = false;
                    int numUnorderedTiles = 0;

                    foreach (DeviceStatusViewModel deviceStatusVm in m_nucleusXDevices)
                    {
                        deviceStatusVm.UnRegisterElements();
                    }
                    m_nucleusXDevices.Clear();

                    foreach (DeviceStatusViewModel deviceStatusVm in m_unorderedDevices)
                    {
                        deviceStatusVm.UnRegisterElements();
                    }
                    m_unorderedDevices.Clear();

                    // Serials are collected in tile list order. This order defines the 1-based
                    // positions used by UpdateTileOrder and SetTileOrderDelegate.
                    List<string> nucleusXSerialNumbers = new List<string>();

                    for (int i = 0; i < numTiles; i++)
                    {
                        if (tileListValueEventArgs.TileList[i].IsPresent)
                        {
                            switch (tileListValueEventArgs.TileList[i].TileType)
                            {
                                case TileType.NucleusX:
                                    numNucleusXTiles++;
                                    nucleusXSerialNumbers.Add(tileListValueEventArgs.TileList[i].TileSerial);
                                    m_nucleusXDevices.Add(new DeviceStatusViewModel(tileListValueEventArgs.TileList[i].TileType.ToDescription(), tileListValueEventArgs.TileList[i].TileSerial, tileListValueEventArgs.TileList[i].TileId, FirmwareUpdater, TileIdentifier, tileListValueEventArgs.TileList[i].TileType));
                                    {
                                        // The new view model is the last item, so its index is the
                                        // running count minus one. The path index therefore counts
                                        // only present NucleusX tiles, not positions in the tile
                                        // list.
                                        int index = numNucleusXTiles - 1;
                                        m_nucleusXDevices[index].RegisterElements(PathToHere.Extend($"NucleusXDevices[{index}]"));
                                    }
                                    break;

                                case TileType.PluginController:
                                case TileType.Prirora12:
                                case TileType.UF1:
                                    // Ucx, Prirora12 and Seq7 share one unordered list; Seq7 also
                                    // counts toward NumUf1Devices and Prirora12 sets the
                                    // connected flag.
                                    numUnorderedTiles++;
                                    m_unorderedDevices.Add(new DeviceStatusViewModel(tileListValueEventArgs.TileList[i].TileType.ToDescription(), tileListValueEventArgs.TileList[i].TileSerial, tileListValueEventArgs.TileList[i].TileId, FirmwareUpdater, TileIdentifier, tileListValueEventArgs.TileList[i].TileType));
                                    {
                                        int index = numUnorderedTiles - 1;
                                        m_unorderedDevices[index].RegisterElements(PathToHere.Extend($"UnorderedDevices[{index}]"));
                                    }

                                    if (tileListValueEventArgs.TileList[i].TileType == TileType.Prirora12)
                                    {
                                        prirora12Connected = true;
                                    }
                                    if (tileListValueEventArgs.TileList[i].TileType == TileType.UF1)
                                    {
                                        numUf1Tiles++;
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }

                    // NumDevices uses the unclamped totals. It can therefore exceed
                    // NumNucleusXDevices plus NumUnorderedDevices when the NucleusX clamp below
                    // applies.
                    m_numDevices.SetValue(m_nucleusXDevices.Count + m_unorderedDevices.Count);

                    // Counts are capped at the number of regulars for that regularity. For
                    // example, if PerNucleusXTile has N regulars and N+2 NucleusX tiles are
                    // present, NumNucleusXDevices reports N while m_nucleusXDevices still holds
                    // N+2 entries.
                    numNucleusXTiles = Math.Min(numNucleusXTiles, AssignerRegularity.PerNucleusXTile.NumRegulars());
                    m_numNucleusXDevices.SetValue(numNucleusXTiles);

                    numUf1Tiles = Math.Min(numUf1Tiles, AssignerRegularity.PerUf1Tile.NumRegulars());
                    m_numUf1Devices.SetValue(numUf1Tiles);
                    m_isPrirora12Connected.SetValue(prirora12Connected);
                    m_numUnorderedDevices.SetValue(numUnorderedTiles);

                    // The field is replaced by a freshly built list rather than mutated in place.
                    // Readers take the reference into a local first, so each reader works on one
                    // list throughout.
                    m_connectedNucleusXTileSerialNumbers = nucleusXSerialNumbers;
                    UpdateTileOrder();

                    // Re-applies the last firmware version data to the new device view models. The
                    // lock taken inside UpdateFirmwareDataFromList is re-entered on the same
                    // thread, which C# lock allows.
                    UpdateFirmwareDataFromList();
                }
            }
        }

        /// <summary>
        /// Non-version events are ignored. The list is stored outside the lock and then applied
        /// under it. A later tile list event re-applies this same stored list to the rebuilt
        /// devices.
        /// </summary>
        private void FirmwareVersionControlDisplayChangedEventHandler(object sender, ValueEventArgs e)
        {
            if (!(e is VersionListValueEventArgs valueEvent))
            {
                return;
            }

            m_tileFirmwareVersionList = valueEvent.Versions;
            UpdateFirmwareDataFromList();
        }

        /// <summary>
        /// Does nothing until a version list has been received. Each version entry is matched to
        /// devices by serial number; devices with no entry are neither listed nor changed, and
        /// entries with no device are skipped. Devices are numbered in version list order, and the
        /// update-required flag becomes true if any matched entry needs an update.
        /// </summary>
        private void UpdateFirmwareDataFromList()
        {
            if (m_tileFirmwareVersionList != null)
            {
                lock (m_lock)
                {
                    List<DeviceStatusViewModel> deviceList = new List<DeviceStatusViewModel>();
                    deviceList.AddRange(m_nucleusXDevices);
                    deviceList.AddRange(m_unorderedDevices);

                    StringBuilder systemLogBuilder = new StringBuilder("\nDevices: \n\n");
                    int deviceNum = 0;
                    bool isTileUpdateRequired = false;

                    foreach (VersionData versionData in m_tileFirmwareVersionList)
                    {
                        foreach (DeviceStatusViewModel deviceStatus in deviceList)
                        {
                            if (deviceStatus.SerialNumberOnly.GetValue() == versionData.DeviceSerial)
                            {

                                // The pre-increment makes numbering start at Device 1.
                                // InvariantCulture keeps number formatting independent of the
                                // machine's locale.
                                systemLogBuilder.AppendFormat(CultureInfo.InvariantCulture, "Device {0}\n", ++deviceNum);
                                systemLogBuilder.AppendFormat(CultureInfo.InvariantCulture, "Type: {0}\n", deviceStatus.DeviceName.GetValue());
                                systemLogBuilder.AppendFormat(CultureInfo.InvariantCulture, "Serial: {0}\n", deviceStatus.SerialNumberForDisplay.GetValue());
                                systemLogBuilder.AppendFormat(CultureInfo.InvariantCulture, "Current Firmware: {0}\n", versionData.CurrentVersion);
                                systemLogBuilder.AppendFormat(CultureInfo.InvariantCulture, "Available Firmware: {0}\n\n", versionData.RequiredVersion);

                                if (versionData.UpdateRequired)
                                {
                                    isTileUpdateRequired = true;
                                }

                                // The label is "firmware v" followed by the required version. It
                                // is passed with the entry's UpdateRequired value, so a device
                                // that no longer needs an update receives false.
                                StringBuilder newFirmwareText = new StringBuilder("firmware v");
                                newFirmwareText.Append(versionData.RequiredVersion);
                                deviceStatus.SetNewFirmwareVersionAvailable(versionData.UpdateRequired, newFirmwareText.ToString());
                            }
                        }
                    }

                    m_systemLogInformation.SetValue(systemLogBuilder.ToString());
                    m_isTileFirmwareUpdateRequired.SetValue(isTileUpdateRequired);
                }
            }
        }



        /// <summary>
        /// Converts the GUI's 1-based tile positions into serial numbers by indexing the connected
        /// NucleusX list. Example: connected [A, B, C] and request [3, 1, 5] send [C, A], with a
        /// warning for position 5. A position of 0 or below is also warned about and skipped.
        /// </summary>
        private void SetTileOrderDelegate(int[] uiTileOrder)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, "GUI requests display order: {0}", uiTileOrder.AsString(false, false, " "));
            var connectedNucleusXTiles = m_connectedNucleusXTileSerialNumbers;
            List<string> serialNumberOrder = new List<string>();
            foreach (var position in uiTileOrder)
            {
                var index = position - 1;
                if ((0 <= index) && (index < connectedNucleusXTiles.Count))
                {
                    serialNumberOrder.Add(connectedNucleusXTiles[index]);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, "No connected tile for tile position {0}", position);
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, "Calculated serial number order to send: {0}", serialNumberOrder.AsString(false, false, " "));
            m_tileSerialNumberOrderControl?.Send(new StringListValueEventArgs(serialNumberOrder));
        }

        /// <summary>
        /// Inverse of SetTileOrderDelegate: maps each serial in the received display order to its
        /// 1-based position in the connected NucleusX list. Example: display order [C, X, A] with
        /// connected [A, B, C] gives [3, 1], and X is dropped as not connected. Runs both when a
        /// new order arrives and when the connected tiles change, so TileOrder follows either side.
        /// </summary>
        private void UpdateTileOrder()
        {
            List<int> newDisplayOrder = new List<int>();
            var connectedNucleusXTileSerialNumbers = m_connectedNucleusXTileSerialNumbers;
            foreach (string tileSerialNumber in m_tileSerialNumberDisplayOrder)
            {
                // The inner loop does not stop at the first match, so a serial that appears twice
                // among connected tiles yields both positions.
                for (int index = 0; index < connectedNucleusXTileSerialNumbers.Count; ++index)
                {
                    if (connectedNucleusXTileSerialNumbers[index] == tileSerialNumber)
                    {
                        newDisplayOrder.Add(index + 1);
                    }
                }
            }
            s_trace.TraceEvent(TraceEventType.Verbose, "Sending int display order to GUI: {0}", newDisplayOrder.AsString(false, false, " "));
            TileOrder.SetValue(newDisplayOrder.ToArray());
        }

        private void HandleLocalGuiConnectionLost(object sender, EventArgs e)
        {
            TileIdentifier.CancelIdentifyTile();
        }

        #endregion

        #region fields

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HomePageViewModel", SourceLevels.Information);
        private EventAssignerControl m_tileSerialNumberOrderControl;

        /// <summary>
        /// Holds device view models for present NucleusX tiles in tile list order. Their indices
        /// match the NucleusXDevices[i] registration paths.
        /// </summary>
        private readonly Collection<DeviceStatusViewModel> m_nucleusXDevices;

        /// <summary>
        /// Holds device view models for present PluginController, Prirora12 and UF1 tiles in one
        /// shared list. Its single index sequence is used for the UnorderedDevices[i] paths.
        /// </summary>
        private readonly Collection<DeviceStatusViewModel> m_unorderedDevices;

        private LgxPropertyIntArray TileOrder { get; }

        /// <summary>
        /// Holds serial numbers of present NucleusX tiles in tile list order. Positions in this
        /// list, counted from 1, are the values held in TileOrder.
        /// </summary>
        private List<string> m_connectedNucleusXTileSerialNumbers;
        /// <summary>
        /// Holds the desired display order as serial numbers, received from the scoped order
        /// control. It is empty until the first such event, which keeps TileOrder empty.
        /// </summary>
        private List<string> m_tileSerialNumberDisplayOrder;
        private readonly LgxProperty<int> m_numDevices;
        private readonly LgxProperty<int> m_numNucleusXDevices;
        private readonly LgxProperty<int> m_numUf1Devices;
        private readonly LgxProperty<bool> m_isPrirora12Connected;
        private readonly LgxProperty<int> m_numUnorderedDevices;
        private readonly LgxProperty<string> m_systemLogInformation;
        private readonly LgxProperty<bool> m_isTileFirmwareUpdateRequired;
        private readonly LgxProperty<bool> m_coreOutOfDateFromPlugin;
        private readonly LgxProperty<bool> m_pluginsOutOfDateFromCore;
        /// <summary>
        /// Holds the last received firmware version list. It is null until the first version event,
        /// which keeps UpdateFirmwareDataFromList inactive.
        /// </summary>
        private List<VersionData> m_tileFirmwareVersionList;
        /// <summary>
        /// Serialises rebuilding of the device lists against firmware annotation of those same
        /// lists.
        /// </summary>
        private readonly object m_lock;

        #endregion

        #region sub-view models

        private VersionUpdaterViewModel VersionUpdater { get; }

        private FirmwareUpdateAssignerControlViewModel FirmwareUpdater { get; }

        private TileIdentifyAssignerControlViewModel TileIdentifier { get; }

        private ExportReportViewModel ExportReport { get; }
        private AboutPopupViewModel AboutPopup { get; }

        private UC1CalibrationViewModel CalibrationPopup { get; }

        #endregion

        #region assigner lgx view models

        public LgxSwitchLedAssignerControlViewModel TileScreenSaverEnabled { get; }

        public LgxRealAssignerControlViewModel ScreenSaverTime { get; }

        public LgxSwitchLedAssignerControlViewModel InstallUSBAudioDriver { get; }

        #endregion

        /// <summary>
        /// Disposes the device view models only on the first call and only on the managed path. The
        /// base Dispose is called every time.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (!Disposed)
            {
                if (canDisposeManagedResources)
                {
                    foreach (var device in m_nucleusXDevices) device.Dispose();
                    foreach (var device in m_unorderedDevices) device.Dispose();
                }
            }

            base.Dispose(canDisposeManagedResources);
        }
    }
}
