using PRIRORA.DeviceManagement;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.DravaTra
{
    /// <summary>
    /// Tile for Nucleus X Surface.
    /// Assembles based on feedback from the boards connected to the Nucleus X.
    /// </summary>
    public class NucleusXTile : EvratixTile, IHibernates, IEmulatesHidKeyboard, IEmulatesHidMouse
    {
        /// <summary>
        /// Type ID for a Nucleus X tile
        /// </summary>
        public const ushort TypeId = 64543;
        
        private const byte FpgaModuleIndex = 1;

        private const byte XmosModuleIndex = 0;

        private const byte SwitchStateMessageCode = 34;

        private const byte BeginEndCommandMessageCode = 99;

        private const byte HardwareConfigCommandId = 43;

        private const byte SurfaceIntensityMessageCode = 45;

        private const int SwitchStatesBufferSize = 256;

        /// <summary>
        /// Constructs an instance of the <see cref="NucleusXTile"/> class.
        /// </summary>
        /// <param name="tileId">The tile identifier.</param>
        /// <param name="tileManager">A device manager to manage the creation of interface protocol instance.</param>
        /// <param name="defaultRedScalingFactor">The default red scaling factor applied to this tile.</param>
        /// <param name="defaultGreenScalingFactor">The default green scaling factor applied to this tile.</param>
        /// <param name="defaultBlueScalingFactor">The default blue scaling factor applied to this tile.</param>
        public NucleusXTile(int tileId, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1, double defaultGreenScalingFactor = 1, double defaultBlueScalingFactor = 1)
            : base(tileId, PRIRORA.NetworkTypes.TileType.EvratixNucleusXTile, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
        {
            // Regulars come from a counter shared by all Nucleus X tiles and go up by one with
            // each instance. A regular is never reused when a tile goes away.
            TileRegular = m_tileRegular++;
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.NucleusXTile, TileRegular));

            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Creating NucleusXTile with id {0}", tileId));

            // The fine-adjust trigger control uses this tile's regular, so the regular must be set
            // before this call.
            MakeTileFineAdjustTriggerControl("Evratix.Tile.FineAdjustTrigger", AssignerRegularity.NucleusXTile, TileRegular);
        }

        /// <summary>
        /// Communicates with the tile to identify the hardware sub tiles connected
        /// to it, and creates a sub tile object for each one found.
        /// </summary>
        public override void DetermineTile()
        {
            // Get addresses of all switches
            byte[] allSwitches = new byte[SwitchStatesBufferSize];
            // This asks for every switch state first and then for an acknowledgement of the
            // hardware-config command. Switch reports that arrive before the acknowledgement are
            // collected into the buffer.
            GetControlStates(RequestControlStates.AllSwitches);
            SendCommandIdAcknowledgement(HardwareConfigCommandId, false, true);

            int switchesFound = 0;
            bool isHardwareConfigAcknowledged = false;

            do
            {
                // Each receive waits up to 10000 ms. A timeout gives null and ends discovery with
                // no sub tiles created.
                RxMessage rxMessage = Connection.Receive(10000);

                if (rxMessage == null)
                {
                    PriroraAssert.Fail("Received invalid rxMessage when trying to determine tile.");
                    return;
                }

                switch (rxMessage.Code)
                {
                    case SwitchStateMessageCode:
                        int address = rxMessage.GetUShort();
                        byte switchState = rxMessage.GetByte();
                        // An address at or above 256 would overrun the buffer, so it is logged and
                        // dropped.
                        if (address < allSwitches.Length)
                        {
                            allSwitches[address] = switchState;
                            switchesFound++;
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, string.Format("Tile 0x{0:X4} reported switch address {1} outside of the expected range.", TileId, address));
                        }
                        break;
                    case BeginEndCommandMessageCode:
                        if (rxMessage.GetByte() == HardwareConfigCommandId)
                        {
                            isHardwareConfigAcknowledged = true;
                        }
                        break;
                }
                // The message goes back to the pool after its fields are read, so it must not be
                // used after this point.
                RxMessage.Return(rxMessage);
            } while (!isHardwareConfigAcknowledged);
           

            int switchOffset = 0;
            int ledOffset = 0;
            int encoderOffset = 0; 
            int faderOffset = 0;

            // Work out how many boards we have, by reading all the switch responses...
            while (true)
            {
                // Combine four bits to form the system ID
                int systemId = 0;
                for (int i = 4; i < 8; i++)
                {
                    PriroraAssert.Assert(i + switchOffset < allSwitches.Length, "Too many switches");
                    // Switches 4 to 7 of each board's block give bits 0 to 3 of its ID. For
                    // example, states 1,0,1,0 give 1 | 4 = 5.
                    systemId |= allSwitches[i + switchOffset] << (i - 4);
                }

                // 0xFF or 0x0 indicates there are no more systems
                if (systemId == 0xFF || systemId == 0x0)
                {
                    s_trace.TraceEvent(TraceEventType.Information, string.Format("Tile 0x{0:X4} found all sub tiles. Tile Code ({1}).", TileId, systemId));
                    break;
                }

                s_trace.TraceEvent(TraceEventType.Information, string.Format("Tile 0x{0:X4} found sub tile ID {1}.", TileId, systemId));

                EvratixSubTile curTile = CreateSubTile(systemId, switchOffset, ledOffset, encoderOffset, faderOffset);
                if (curTile == null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, string.Format("Tile 0x{0:X4} failed to create sub tile {1}.", TileId, systemId));
                    // An unrecognised ID stops the scan. Boards after it are never created,
                    // because their offsets cannot be known.
                    break;
                }

                m_subTiles.Add(curTile);

                // Each board's controls follow the previous board's, so the next board's offsets
                // are the running totals so far.
                switchOffset += curTile.NumSwitches;
                ledOffset += curTile.NumRgbLeds;
                encoderOffset += curTile.NumEncoders;
                faderOffset += curTile.NumFaders;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "Finished determining tile.");
        }
        
        EvratixSubTile CreateSubTile(int evratixTileId, int switchOffset, int ledOffset, int encoderOffset, int faderOffset)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Creating a tile for {0} using switch offset {1}, led offset {2}, encoder offset {3}, fader offset {4}", evratixTileId, switchOffset, ledOffset, encoderOffset, faderOffset));

            switch (evratixTileId)
            {
                case EvratixTileTypes.EncoderBoard:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating Encoder board");
                    return new EncoderBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders);

                case EvratixTileTypes.DisplayBoard:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating display board ");
                    return new DisplayBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders);

                case EvratixTileTypes.LeftBoard:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating left board");
                    return new LeftBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders);

                case EvratixTileTypes.RightBoard:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "Creating Right board");
                    return new RightBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Called after established communication, and all command handlers
        /// have been added. Called on construction, and after a reconnect with a
        /// USB device. Do any tile specific initialization.
        /// </summary>
        protected override void PerformTileSpecificInit()
        {
            // Sub tiles are initialised in the order they were found during discovery.
            foreach (EvratixSubTile curSubTile in m_subTiles)
            {
                curSubTile.PeformSubTileSpecificInit();
            }

            // At most one request for all switches is sent, however many sub tiles need it.
            if (m_subTiles.Any(curSubTile => curSubTile.RequiresSwitchStatesSentOnInit))
            {
                GetControlStates(RequestControlStates.AllSwitches);
            }
        }

        /// <summary>
        /// Setup a packet to set the intensity level of the feedback device for this surface.
        /// The packet is sent during surface discovery and after a system reset.
        /// </summary>
        /// <param name="surfaceIntensityPercentage">
        /// A value between 0 and 100.
        /// </param>
        public sealed override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            // The percentage is clamped to 0 to 100 and scaled to 0 to 127. For example, 50 gives
            // 63.5, which rounds to 64.
            ushort intensityIndex =
                (ushort)
                    System.Math.Round(
                        RangeLimitHelper.RangeLimit(surfaceIntensityPercentage, 0.0, 100.0) *
                        1.27);

            TxMessage txMessage = TxMessage.Allocate(SurfaceIntensityMessageCode);

            // A zero word comes first, then the same index three times.
            txMessage.AddUShort(0x0000);
            txMessage.AddUShort(intensityIndex);
            txMessage.AddUShort(intensityIndex);
            txMessage.AddUShort(intensityIndex);

            txMessage.End();

            QueueForSend("TileOen " + (ushort)0, txMessage, false);
        }

        /// <summary>
        /// Resend the control state for all of the controls on this surface.
        /// </summary>
        public override void Resend()
        {
            base.Resend();

            foreach (EvratixSubTile curSubTile in m_subTiles)
            {
                curSubTile.Resend();
            }
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NucleusXTile", SourceLevels.Information);

        /// <summary>
        /// The FPGA module is listed before the Xmos module.
        /// </summary>
        protected sealed override List<byte> FirmwareModuleIndexes => new List<byte>() { FpgaModuleIndex, XmosModuleIndex};

        static int m_tileRegular = AssignerRegularityHelper.Min(AssignerRegularity.NucleusXTile);

        readonly List<EvratixSubTile> m_subTiles = new List<EvratixSubTile>();

        protected override string GetTileFirmwareFilename(byte moduleIndex)
        {
            string bootApplicationFilename;
            if (moduleIndex == XmosModuleIndex)
            {
                if(GetModuleVersion(XmosModuleIndex, out uint version))
                {
                    // Devices whose Xmos firmware is older than 27003 get the intermediate image
                    // first. The latest image is used on a later update.
                    if (version < 27003)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, $"Current Xmos firmware version is {version}. Using intermediate firmware update image.");
                        bootApplicationFilename = "NucleusXD090_XMOS_27003.bin";
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, "Using latest firmware update image.");
                        bootApplicationFilename = "NucleusXD090_XMOS.bin";
                    }
                }
                else
                {
                    // If the version cannot be read, no image is chosen and null is returned
                    // instead of guessing.
                    s_trace.TraceEvent(TraceEventType.Error, $"Failed to get main module version for UF8 Device '{TileId}'");
                    return null;
                }
            }
            else if (moduleIndex == FpgaModuleIndex)
            {
                bootApplicationFilename = "NucleusXD090_FPGA.bin";
            }
            else
            {
                PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                return null;
            }
            
            return Path.Combine(ProcessUtil.ExecutableDirectory, TileFirmwareFolder, bootApplicationFilename);
        }
    }
}
