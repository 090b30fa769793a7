/*
 * Models a multi-board control surface tile that finds its attached sub boards at runtime, then
 * passes refresh, init, intensity, firmware and input emulation requests on to them or to the base
 * tile. DetermineTile collects switch codes from the device until the device acknowledges a
 * control state request. It then decodes a board id from each block of eight switches and builds
 * sub tiles through CreateSubTile, using running switch, LED, encoder and fader offsets. Resend
 * and PerformTileSpecificInit walk the resulting sub tile list, so they only reach the boards that
 * discovery has found. A static counter gives each instance its own regular number at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

using PRIRORA.DeviceManagement;
using PRIRORA.DravaTra;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.ValdaRio;

namespace PRIRORA.ControlRoomCore.Tiles
{
    public class NucleusXTile : EvratixTile, IHibernates, IEmulatesHidKeyboard, IEmulatesHidMouse
    {
        public const UInt16 TypeId = 0xFC1F;

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NucleusXTile", SourceLevels.Information);
        /// <summary>
        /// Shared by all instances and post-incremented in each constructor, so the first tile gets
        /// the minimum regular for AssignerRegularity1 and each later tile gets the next number.
        /// </summary>
        static int m_tileRegular = AssignerRegularityHelper.Min(AssignerRegularity.AssignerRegularity1);

        /// <summary>
        /// Filled only by DetermineTile, in the order the boards are found.
        /// </summary>
        readonly List<EvratixSubTile> m_subTiles;

        // Nucleus X has only one FPGA module!
        const byte FpgaModuleIndex = 1;

        public NucleusXTile(int tileId, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1.0d,
            double defaultGreenScalingFactor = 1.0d, double defaultBlueScalingFactor = 1.0d) :
            base(tileId, TileType.NucleusX, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor, true)
        {
            m_subTiles = new List<EvratixSubTile>();
            // Claims the current counter value and advances it; the assert then checks that the
            // claimed number is valid for AssignerRegularity1.
            TileRegular = m_tileRegular++;
            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.AssignerRegularity1, TileRegular));

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating NucleusXTile with id {tileId}");

            // Make tile event AssignerControls
            MakeTileFineAdjustTriggerControl("Logitonix.Tile.FineAdjustTrigger", AssignerRegularity.AssignerRegularity1, TileRegular);
        }

        public override void DetermineTile()
        {
            // Array to store switch codes in order.
            byte[] switchCodesInOrder = new byte[256];

            // Asks for control states, then sends an acknowledgement request for the same command
            // code; the loop below treats the device's acknowledgement of that code as the end of
            // the switch events.
            GetControlStates(DeviceManagement.PriroraDevice.RequestControlStates.SendIfChanged);

            SendCommandIdAcknowledgement((UInt16)MessageCodes.USB_REQUEST_CONTROL_STATES, sendInline: true);

            // Until everything is finished
            int numSwitchCodes = 0;
            bool allDone = false;
            do
            {
                // Grab the message, blocking until we get it
                var rxMessage = Connection.Receive(10000);
                // A null message stops discovery before any decoding, so no sub tiles are created
                // by this call.
                if (rxMessage == null)
                {
                    PriroraAssert.Fail("Received invalid rxMessage when trying to determine tile.");
                    return;
                }

                // Message codes other than switch events and acknowledgements fall through and are
                // only returned to the pool.
                switch (rxMessage.Code)
                {
                    case MessageCodes.USB_DO_SWITCH_EVENT:
                        // 1st Word : Switch Index, 1st Byte : Switch Code
                        var switchIndex = rxMessage.GetUShort();
                        var switchCode = rxMessage.GetByte();
                        // Indexes of 256 or more are only logged; each accepted code lands at its
                        // own index, so arrival order does not matter.
                        if (switchIndex < switchCodesInOrder.Length)
                        {
                            switchCodesInOrder[switchIndex] = switchCode;
                            ++numSwitchCodes;
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, $"Tile 0x{TileId:X4} reported out of range switch index {switchIndex}.");
                        }
                        break;
                    // Acknowledgements for other command codes are ignored; only one that echoes
                    // USB_REQUEST_CONTROL_STATES ends the loop.
                    case MessageCodes.USB_CMD_ID_ACK:
                        // 1st Byte : rx command
                        if (rxMessage.GetByte() == MessageCodes.USB_REQUEST_CONTROL_STATES)
                        {
                            allDone = true;
                        }
                        break;
                }

                // Need to return the message to the pool, or else we'll run out 
                RxMessage.Return(rxMessage);

            } while (!allDone); // Until we get the determine message done.

            // Now, figure out the id of each tile.
            // - Each tile is comprised of 8 switches (when laid out).  The only difference is the switch code.
            // - The code is the 5th bit pattern of the 8 switches for each tile.
            // - If switch code == 0xFF OR switch code == 0x00 we have reached the end.
            var switchStartIndex = 0;
            var rgbStartIndex = 0;
            var encoderStartIndex = 0;
            var faderStartIndex = 0;
            var foundAllSubTiles = false;
            while (!foundAllSubTiles)
            {
                // Stops if a full block of eight switches would run past the 256-slot array.
                if (switchStartIndex + 8 > switchCodesInOrder.Length)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, $"Tile 0x{TileId:X4} reported too many switches.");
                    break;
                }

                var logitonixTileId = 0;
                // Builds the id from the codes at positions 4 to 7 of the current block, each
                // shifted left by its position minus four; for example codes 1, 0, 1, 0 give 1 | 0
                // | 4 | 0 = 5.
                for (int switchCodeIndex = 4; switchCodeIndex < 8; ++switchCodeIndex)
                {
                    PriroraAssert.Assert(switchCodeIndex + switchStartIndex < switchCodesInOrder.Length, "Too many switches");
                    logitonixTileId |= (switchCodesInOrder[switchCodeIndex + switchStartIndex] << (switchCodeIndex - 4));
                }

                // A zero id, as left by slots the device never reported, or 0xff ends the chain of
                // boards.
                if ((logitonixTileId == 0xff) || (logitonixTileId == 0))
                {
                    s_trace.TraceEvent(TraceEventType.Information, $"Tile 0x{TileId:X4} found all sub tiles. Tile Code ({logitonixTileId}).");
                    break;
                }

                s_trace.TraceEvent(TraceEventType.Information, $"Tile 0x{TileId:X4} found sub tile ID {logitonixTileId}.");

                // An unknown id makes CreateSubTile return null, which ends discovery and keeps
                // the boards already found.
                var subTile = CreateSubTile(logitonixTileId, switchStartIndex, rgbStartIndex, encoderStartIndex, faderStartIndex);
                if (subTile == null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, $"Tile 0x{TileId:X4} failed to create sub tile {logitonixTileId}.");
                    break;
                }

                m_subTiles.Add(subTile);

                // Each board's counts advance the offsets for the next one; for example a first
                // board with 8 switches and 4 RGB LEDs makes the second board start at switch 8
                // and LED 4, with its id read from switch codes 12 to 15.
                switchStartIndex += subTile.NumSwitches;
                rgbStartIndex += subTile.NumRgbLeds;
                encoderStartIndex += subTile.NumEncoders;
                faderStartIndex += subTile.NumFaders;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"Finished determining tile.");
        }

        /// <summary>
        /// Maps a decoded board id to a sub tile object and passes it the offsets for its controls
        /// and this tile's Add callbacks for switches, encoders, faders and RGB LEDs; only the
        /// display board also receives AddQuanoVias. Returns null for any other id.
        /// </summary>
        EvratixSubTile CreateSubTile(int logitonixTileId, int switchOffset, int ledOffset, int encoderOffset, int faderOffset)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating a tile for {logitonixTileId} using switch offset {switchOffset}, led offset {ledOffset}, encoder offset {encoderOffset}, fader offset {faderOffset}");

            switch (logitonixTileId)
            {
                //B.6
                case EncoderBoard.SubTileId:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating Encoder board");
                    return new EncoderBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders, AddFaders, AddRgbLeds);

                //B.9
                case DisplayBoard.SubTileId:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating display board ");
                    return new DisplayBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders, AddFaders, AddRgbLeds, AddQuanoVias);
                //B.8
                case LeftBoard.SubTileId:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating left board");
                    return new LeftBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders, AddFaders, AddRgbLeds);

                //B.7
                case RightBoard.SubTileId:
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Creating Right board");
                    return new RightBoard(this, TileRegular, switchOffset, ledOffset, encoderOffset, faderOffset,
                        AddSwitches, AddEncoders, AddFaders, AddRgbLeds);
            }

            return null;
        }

        /// <summary>
        ///		Let everything know that we waNT to know the states of all knobs, buttons and 
        ///		leds.
        /// </summary>
        public override void Resend()
        {
            // Base state is resent first, then each discovered sub tile resends its own.
            base.Resend();

            foreach (var subTile in m_subTiles)
            {
                subTile.Resend();
            }
        }


        /// <summary>
        ///		Initialize a single instance of a Nucleus X Device
        /// </summary>
        protected override void PerformTileSpecificInit()
        {
            // Each sub tile runs its own init before the control state request below, which is
            // sent at most once however many boards require it.
            foreach (var curSubTile in m_subTiles)
            {
                curSubTile.PeformSubTileSpecificInit();
            }
             
            if (m_subTiles.Any(curSubTile => curSubTile.RequiresSwitchStatesSentOnInit))
            {
                GetControlStates(DeviceManagement.PriroraDevice.RequestControlStates.SendIfChanged);
            }
        }

        public sealed override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            // Units is percentage of max intensity 0 to 127.
            UInt16 surfaceIntensityShort = (UInt16)Math.Round(RangeLimitHelper.RangeLimit(surfaceIntensityPercentage, 0.0, 100.0) * 1.27);

            TxMessage txMessage = TxMessage.Allocate(MessageCodes.USB_SET_RGB_OEN);
            // The message carries a leading zero word followed by the same level three times.
            txMessage.AddUShort((UInt16)0);
            txMessage.AddUShort(surfaceIntensityShort);
            txMessage.AddUShort(surfaceIntensityShort);
            txMessage.AddUShort(surfaceIntensityShort);
            txMessage.End();

            QueueForSend($"TileOen {(UInt16)0}", txMessage);
        }

        /// <summary>
        /// Lists the FPGA module (index 1) before the main module (index 0); a new list is built on
        /// each read.
        /// </summary>
        protected sealed override List<byte> FirmwareModuleIndexes => new List<byte> { FpgaModuleIndex, 0 };

        protected override bool TryGetTileFirmwareFilename(byte moduleIndex, out string firmwareFilename)
        {
            switch (moduleIndex)
            {
                // For the main module the image depends on the installed version, and when no
                // version can be read no file is chosen.
                case 0:
                    if (GetModuleVersion(0, out uint xmosVersion))
                    {
                        // Versions below 27003 get the intermediate image; for example 26000
                        // selects NucleusXD090_XMOS_27003.bin, while 27003 or later selects
                        // NucleusXD090_XMOS.bin.
                        if (xmosVersion < 27003)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, $"Current Xmos firmware version is {xmosVersion}. Using intermediate firmware update image.");
                            firmwareFilename = "NucleusXD090_XMOS_27003.bin";
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, $"Using latest firmware update image.");
                            firmwareFilename = "NucleusXD090_XMOS.bin";
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Failed to get main module version for UF8 Device '{TileId}'");
                        firmwareFilename = null;
                        return false;
                    }
                    break;

                case FpgaModuleIndex:
                    firmwareFilename = "NucleusXD090_FPGA.bin";
                    break;

                // Any index other than 0 and 1 fails the assert and yields no file.
                default:
                    PriroraAssert.Fail($"Trying to get firmware filename for unknown module index {moduleIndex}");
                    firmwareFilename = null;
                    return false;
            }

            // Only the success paths reach here, and each turns its bare file name into a path
            // under the TileFirmware folder beside the executable.
            firmwareFilename = Path.Combine(ProcessUtil.ExecutableDirectory, "TileFirmware", firmwareFilename);
            return true;
        }

        /// <summary>
        /// The three explicit interface members below only forward to the base tile's methods of
        /// the same name.
        /// </summary>
        void IHibernates.SetHibernation(HibernationState hibernationState)
        {
            base.SetHibernation(hibernationState);
        }

        void IEmulatesHidKeyboard.SendKeyStateToDevice(PriroraDeviceKeyboardState keyCombo)
        {
            base.SendKeyStateToDevice(keyCombo);
        }

        void IEmulatesHidMouse.SendMouseStateToDevice(PriroraDeviceMouseState mouseState)
        {
            base.SendMouseStateToDevice(mouseState);
        }
    }
}
