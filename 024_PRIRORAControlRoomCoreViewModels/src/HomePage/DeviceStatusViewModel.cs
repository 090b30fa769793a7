/*
 * Represents one tile on the home page. It publishes the tile's name, serial number, type and
 * firmware-update availability as properties, and exposes actions that forward to shared assigner
 * view models passed in by the caller. Firmware updates go to the firmware assigner with this
 * tile's serial and id. Identification is started and cancelled through the identify assigner, and
 * a local flag records whether this instance started one. A cancel is sent only when that flag is
 * set, and also automatically when the view model's elements are unregistered.
 */
using System.Diagnostics;
using PRIRORA.LgxProperties;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class DeviceStatusViewModel : LgxViewModel.LgxViewModel
    {
        private readonly LgxProperty<string> m_nextFirmwareVersion;
        private readonly LgxProperty<bool> m_firmwareUpdateAvailable;

        private readonly FirmwareUpdateAssignerControlViewModel
            m_firmwareUpdateAssignerControlViewModel;

        private readonly TileIdentifyAssignerControlViewModel
            m_tileIdentifyAssignerControlViewModel;

        private readonly int m_tileId;
        /// <summary>
        /// True between a StartIdentifyTile and the matching EndIdentifyTile; it decides whether a
        /// cancel is sent.
        /// </summary>
        private bool m_tileIdentificationActive;

        public LgxProperty<string> DeviceName { get; }
        public LgxProperty<string> SerialNumberOnly { get; private set; }
        public LgxProperty<string> SerialNumberForDisplay { get; private set; }
        public LgxProperty<TileType> TileType { get; private set; }

        public DeviceStatusViewModel(
            string deviceName,
            string serialNumber,
            int thisTileId,
            FirmwareUpdateAssignerControlViewModel firmwareUpdateAssignerControlViewModel,
            TileIdentifyAssignerControlViewModel tileIdentifyAssignerControlViewModel,
            TileType tileType)
        {
            m_nextFirmwareVersion = new LgxProperty<string>();
            m_firmwareUpdateAvailable = new LgxProperty<bool>();
            m_tileId = thisTileId;
            m_firmwareUpdateAssignerControlViewModel = firmwareUpdateAssignerControlViewModel;
            m_tileIdentifyAssignerControlViewModel = tileIdentifyAssignerControlViewModel;

            AddProperty(DeviceName = new LgxProperty<string>(), "DeviceName");
            AddProperty(m_nextFirmwareVersion, "NextFirmwareVersion");
            AddProperty(m_firmwareUpdateAvailable, "FirmwareUpdateAvailable");
            AddProperty(SerialNumberForDisplay = new LgxProperty<string>(), "SerialNumber");
            AddProperty(SerialNumberOnly = new LgxProperty<string>(), "SerialNumberOnly");
            AddProperty(TileType = new LgxProperty<TileType>(), "TileType");

            AddAction(DoFirmwareUpdate, "DoFirmwareUpdate");
            AddAction(StartIdentifyTile, "StartIdentifyTile");
            AddAction(EndIdentifyTile, "EndIdentifyTile");

            // Both serial properties start with the same raw serial, but only
            // SerialNumberForDisplay is registered under the name SerialNumber.
            TileType.SetValue(tileType, true);
            DeviceName.SetValue(deviceName, true);
            SerialNumberOnly.SetValue(serialNumber, true);
            SerialNumberForDisplay.SetValue(serialNumber, true);
        }

        /// <summary>
        /// Ends a running identification so the tile is not left identifying after this view model
        /// is detached.
        /// </summary>
        protected override void ElementsUnRegistered()
        {
            if (m_tileIdentificationActive)
            {
                EndIdentifyTile();
            }
        }

        public void SetNewFirmwareVersionAvailable(bool newVersionAvailable, string upgradeFirmware)
        {
            m_firmwareUpdateAvailable.SetValue(newVersionAvailable, true);
            m_nextFirmwareVersion.SetValue(upgradeFirmware, true);
        }
        public void DoFirmwareUpdate()
        {
            // Does nothing when no firmware assigner was supplied; otherwise the update is keyed
            // by the current SerialNumberOnly value, not the display one.
            m_firmwareUpdateAssignerControlViewModel?.DoUpdateForTile(SerialNumberOnly.GetValue(), m_tileId);
        }

        public void StartIdentifyTile()
        {
            m_tileIdentifyAssignerControlViewModel.IdentifyTile(m_tileId);
            // The flag is set only after IdentifyTile returns, so if that call throws,
            // EndIdentifyTile will not send a cancel.
            m_tileIdentificationActive = true;

            Trace.TraceEvent(TraceEventType.Information,
                0,
                $"Tile {m_tileId} identified");
        }

        public void EndIdentifyTile()
        {
            // Repeated calls, or calls without a prior start, do nothing.
            if (m_tileIdentificationActive)
            {
                m_tileIdentifyAssignerControlViewModel.CancelIdentifyTile();
                m_tileIdentificationActive = false;

                Trace.TraceEvent(TraceEventType.Information,
                    0,
                    $"Tile {m_tileId} identification cancelled");
            }
        }
    }
}
