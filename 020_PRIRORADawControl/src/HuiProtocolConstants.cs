/*
 * Constants for addressing HUI switches and LEDs by zone and port, shared by the code that decodes
 * LED messages from the DAW and the code that encodes key presses to it. Zone holds the zone
 * numbers, and each class under Led holds the port numbers within the zone of the same name. A
 * message needs both: the zone goes out first on one controller, then the port, with the on bit
 * added, on the next. The classes hold only constants and have no state or order of calls of their
 * own.
 */
namespace PRIRORA.DawControl
{
    /// <summary>
    /// The HUI switch and LED map. A switch or LED is a zone and a port within it: the DAW lights
    /// an LED with controller SwitchZoneControl (the zone) followed by SwitchZoneData (the port,
    /// with SwitchLedOnMask set for on); the surface sends a key the same way on controllers 0x0F
    /// and 0x2F. Zones 0-7 are the channel strips.
    /// </summary>
    public static class HuiProtocolConstants
    {
        /// <summary>
        /// Controllers the DAW sends (besides faders and V-Pot rings).
        /// </summary>
        public static class Controller
        {
            /// <summary>
            /// For example, to light Solo on strip 3 the DAW sends controller 0x0C with 0x02 (strip
            /// 3 is zone 2, since strips 1 to 8 are zones 0 to 7) and then controller 0x2C with
            /// 0x43 (Led.Window8.Solo 3 plus SwitchLedOnMask 0x40).
            /// </summary>
            public const int SwitchZoneControl = 0x0C;
            /// <summary>
            /// The port data names no zone of its own, so a decoder must remember the last zone it
            /// received and pair it with this value. Turning the same LED off sends 0x03, the port
            /// without the on bit.
            /// </summary>
            public const int SwitchZoneData = 0x2C;
        }

        /// <summary>
        /// The port sits in the low bits of the data byte. The highest port defined below is 11
        /// (0x0B), so no port overlaps SwitchLedOnMask or the automation mode bits.
        /// </summary>
        public static class ControllerData
        {
            /// <summary>
            /// Extracting the port means masking this bit out: 0x43 &amp; ~0x40 gives port 3.
            /// </summary>
            public const int SwitchLedOnMask = 0x40;

            /// <summary>
            /// A channel's automation LED carries the mode in the on bit and the two bits above
            /// the port: on alone is Read, with 0x10 Touch, 0x20 Latch, both Write.
            /// </summary>
            public const int AutoModeMask = 0x70;
            /// <summary>
            /// To read a mode, compare data &amp; AutoModeMask with these values. For example, 0x64
            /// &amp; 0x70 is 0x60, Latch, with port 4 (Led.Window8.Auto) in the low bits. Each
            /// value has the on bit set, so data with the on bit clear matches none of them.
            /// </summary>
            public const int AutoModeRead = 0x40;
            public const int AutoModeTouch = 0x50;
            public const int AutoModeLatch = 0x60;
            public const int AutoModeWrite = 0x70;
        }

        /// <summary>
        /// These are the values carried after SwitchZoneControl; each named zone pairs with the Led
        /// class of the same name, with the exceptions noted there.
        /// </summary>
        public static class Zone
        {
            /// <summary>
            /// The last channel strip zone; zones 0 to Window8 are strips 1 to 8.
            /// </summary>
            public const int Window8 = 0x07;
            /// <summary>
            /// Zones from here up are outside the channel strips, so their messages concern the
            /// whole surface rather than one strip.
            /// </summary>
            public const int Keyboard = 0x08;
            public const int Window = 0x09;
            public const int Banks = 0x0A;
            public const int SendSelect = 0x0B;
            public const int AssignSelect = 0x0C;
            public const int CursorTransport = 0x0D;
            public const int Transport = 0x0E;
            public const int TransportEdit = 0x0F;
            public const int TransportEditAudition = 0x10;
            /// <summary>
            /// The three keypad zones have no port table under Led.
            /// </summary>
            public const int KeypadA = 0x13;
            public const int KeypadB = 0x14;
            public const int KeypadC = 0x15;
            public const int StatusInfo = 0x16;
            public const int AutoEnable = 0x17;
            public const int AutoMode = 0x18;
            public const int Status = 0x19;
            public const int Edit = 0x1A;
            public const int Function = 0x1B;
            public const int PluginControl = 0x1C;
        }

        /// <summary>
        /// Ports within each zone.
        /// </summary>
        public static class Led
        {
            /// <summary>
            /// These ports apply to every strip zone, 0 through 7, not only zone 7; the zone number
            /// picks the strip. Cursor pairs with Zone.CursorTransport and FunctionKey with
            /// Zone.Function; the other classes share a name with their zone.
            /// </summary>
            public static class Window8
            {
                public const int FaderTouch = 0;
                public const int Select = 1;
                public const int Cut = 2;
                public const int Solo = 3;
                public const int Auto = 4;
                public const int Select2 = 5;
                public const int DsrSel = 6;
                public const int AudSel = 7;
            }

            /// <summary>
            /// Ports 0 to 7 fill the zone, so every port of this zone has a name.
            /// </summary>
            public static class Keyboard
            {
                public const int Ctrl = 0;
                public const int Shift = 1;
                public const int Mode = 2;
                public const int Undo = 3;
                public const int Alt = 4;
                public const int Option = 5;
                public const int Tool = 6;
                public const int Save = 7;
            }

            /// <summary>
            /// Ports 6 and 7 of this zone have no name here.
            /// </summary>
            public static class Window
            {
                public const int Mix = 0;
                public const int Edit = 1;
                public const int Trans = 2;
                public const int Mem = 3;
                public const int Status = 4;
                public const int Alt = 5;
            }

            public static class Banks
            {
                public const int ChanLeft = 0;
                public const int BankLeft = 1;
                public const int ChanRight = 2;
                public const int BankRight = 3;
            }

            public static class SendSelect
            {
                public const int Output = 0;
                public const int Input = 1;
                public const int Pan = 2;
                public const int SendE = 3;
                public const int SendD = 4;
                public const int SendC = 5;
                public const int SendB = 6;
                public const int SendA = 7;
            }

            public static class AssignSelect
            {
                public const int Assign = 0;
                public const int Default = 1;
                public const int Suspend = 2;
                public const int Flip = 3;
                public const int Mute = 4;
                public const int Bypass = 5;
                public const int RdyAll = 6;
            }

            /// <summary>
            /// The cursor zone, which also holds the Scrub and Shuttle keys (Transport.Scrub and
            /// Transport.Shuttle).
            /// </summary>
            public static class Cursor
            {
                public const int Down = 0;
                public const int Left = 1;
                public const int Mode = 2;
                public const int Right = 3;
                public const int Up = 4;
            }

            /// <summary>
            /// No port 0 is named. Rec and Scrub share port 5 and are told apart only by zone: Rec
            /// is zone 0x0E port 5, while Scrub is zone 0x0D port 5.
            /// </summary>
            public static class Transport
            {
                public const int Rw = 1;
                public const int Fw = 2;
                public const int Stop = 3;
                public const int Play = 4;
                public const int Rec = 5;

                // In the cursor zone.
                public const int Scrub = 5;
                public const int Shuttle = 6;
            }

            /// <summary>
            /// Used with Zone.TransportEdit (0x0F).
            /// </summary>
            public static class TransportEdit
            {
                public const int Rtz = 0;
                public const int End = 1;
                public const int OnLine = 2;
                public const int Loop = 3;
                public const int Punch = 4;
            }

            /// <summary>
            /// Used with Zone.TransportEditAudition (0x10), not with Zone.TransportEdit.
            /// </summary>
            public static class TransportEditAudition
            {
                public const int Aud = 0;
                public const int Pre = 1;
                public const int In = 2;
                public const int Out = 3;
                public const int Post = 4;
            }

            /// <summary>
            /// Used with Zone.StatusInfo (0x16).
            /// </summary>
            public static class StatusInfo
            {
                public const int Timecode = 0;
                public const int FeetFrames = 1;
                public const int Beats = 2;
                public const int RudeSolo = 3;
            }

            /// <summary>
            /// Used with Zone.AutoEnable (0x17).
            /// </summary>
            public static class AutoEnable
            {
                public const int Plugin = 0;
                public const int Pan = 1;
                public const int Fader = 2;
                public const int SendMute = 3;
                public const int Send = 4;
                public const int Mute = 5;
            }

            /// <summary>
            /// These are switch ports in Zone.AutoMode (0x18). They differ from the
            /// ControllerData.AutoMode values, which are data bits for a strip's Auto LED.
            /// </summary>
            public static class AutoMode
            {
                public const int Trim = 0;
                public const int Latch = 1;
                public const int Read = 2;
                public const int Off = 3;
                public const int Write = 4;
                public const int Touch = 5;
            }

            /// <summary>
            /// Used with Zone.Status (0x19).
            /// </summary>
            public static class Status
            {
                public const int Phase = 0;
                public const int Monitor = 1;
                public const int Auto = 2;
                public const int Suspend = 3;
                public const int Create = 4;
                public const int Group = 5;
            }

            /// <summary>
            /// Used with Zone.Edit (0x1A).
            /// </summary>
            public static class Edit
            {
                public const int Paste = 0;
                public const int Cut = 1;
                public const int Capture = 2;
                public const int Delete = 3;
                public const int Copy = 4;
                public const int Separate = 5;
            }

            /// <summary>
            /// Used with Zone.Function (0x1B); Function1 is port 0, so Function n is port n - 1.
            /// </summary>
            public static class FunctionKey
            {
                public const int Function1 = 0;
                public const int Function2 = 1;
                public const int Function3 = 2;
                public const int Function4 = 3;
                public const int Function5 = 4;
                public const int Function6 = 5;
                public const int Function7 = 6;
                public const int Function8 = 7;
            }

            /// <summary>
            /// The plugin (DSP edit) zone. The Unknown ports follow the eight named ones; what the
            /// DAW shows on them is not documented.
            /// </summary>
            public static class PluginControl
            {
                /// <summary>
                /// Ports here run up to 11. With the on bit added, Unknown4 lit is 0x4B, still one
                /// byte below 0x80 as a controller value requires.
                /// </summary>
                public const int InsertParam = 0;
                public const int Assign = 1;
                public const int Sel1 = 2;
                public const int Sel2 = 3;
                public const int Sel3 = 4;
                public const int Sel4 = 5;
                public const int Bypass = 6;
                public const int Compare = 7;
                public const int Unknown1 = 8;
                public const int Unknown2 = 9;
                public const int Unknown3 = 10;
                public const int Unknown4 = 11;
            }
        }
    }
}
