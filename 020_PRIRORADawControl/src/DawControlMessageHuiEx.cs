/*
 * Translates between DawControlMessage values and the numbers the HUI protocol uses, in both
 * directions, through two static tables filled once when the type initialises. Going out,
 * ControllerCodeFromMessage looks a message up in s_messageToHuiCode and returns either a
 * zone-and-port key code built by Code or a bare controller number for strip 0, together with the
 * tally flag; a message with no entry is traced and thrown. Coming in,
 * GetFaderOrKnobMessageFromController looks a received controller number up in
 * s_controllerToFaderOrKnob, which MakeControllerToFaderOrKnob builds from the controller bases
 * for every strip of a port plus the plugin rings, and returns null for anything else. Neither
 * table changes after initialisation, so the two methods need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    using Zone = HuiProtocolConstants.Zone;
    using Led = HuiProtocolConstants.Led;

    /// <summary>
    /// The HUI codes of the DAW control messages. A key is sent as a code whose high byte is the
    /// zone and low byte the port (per-strip keys give strip 0's zone; the builder adds the strip);
    /// a fader, V-Pot or jog wheel is sent as its controller number (for strip 0). The tally flag
    /// says whether the DAW lights the key's LED back: true for the ports the LED decoder handles.
    /// </summary>
    public static class DawControlMessageHuiEx
    {
        /// <summary>
        /// Created at SourceLevels.Warning; the only event this class writes to it is the Error
        /// traced in ControllerCodeFromMessage just before it throws.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DawControlMessageHuiEx), SourceLevels.Warning);

        /// <summary>
        /// Base controller numbers, each for strip 0. The two fader halves sit 0x20 apart: strip s
        /// uses controllers s and 0x20 + s, so with eight strips the MSBs take 0x00 to 0x07 and the
        /// LSBs 0x20 to 0x27.
        /// </summary>
        private const int FaderMsbController = 0x00;
        /// <summary>
        /// Ring controllers are the numbers the DAW sends to light V-Pot rings, and they appear
        /// only in the incoming table. With eight strips the channel rings take 0x10 to 0x17, which
        /// ends exactly where the plugin rings begin at 0x18, so these ranges must stay apart for
        /// the Add calls in MakeControllerToFaderOrKnob to succeed.
        /// </summary>
        private const int VPotRingController = 0x10;
        private const int PluginVPotRingController = 0x18;
        /// <summary>
        /// The scroll ring sits directly after the four plugin rings, which take 0x18 to 0x1B.
        /// </summary>
        private const int PluginScrollVPotRingController = 0x1C;
        private const int FaderLsbController = 0x20;
        /// <summary>
        /// The jog wheel has only this outgoing number; no incoming entry maps it, so a controller
        /// 0x0D from the DAW gives null from GetFaderOrKnobMessageFromController.
        /// </summary>
        private const int JogWheelController = 0x0D;
        /// <summary>
        /// Controllers the surface sends when a pot is turned, distinct from the ring controllers
        /// the DAW sends back: the channel V-Pot goes out on 0x40 while its ring comes in on 0x10.
        /// </summary>
        private const int VPotController = 0x40;
        /// <summary>
        /// The outgoing table adds 0 to 3 to this base, giving 0x48 to 0x4B for PluginVPot1 to
        /// PluginVPot4, with the scroll pot next at 0x4C.
        /// </summary>
        private const int PluginVPotController = 0x48;
        private const int PluginScrollVPotController = 0x4C;

        /// <summary>
        /// Packs a key as zone in the high byte and port in the low byte: zone 3, port 2 gives (3
        /// &lt;&lt; 8) | 2 = 0x0302. The OR assumes the port is below 256; a larger port would
        /// spill into the zone bits. Zone 0 leaves just the port, which is how the per-strip keys
        /// below are written for strip 0.
        /// </summary>
        private static int Code(int zone, int port) => (zone << 8) | port;

        /// <summary>
        /// Outgoing table. Each entry holds the code sent and whether the DAW lights the key back;
        /// Touched uses the one-argument constructor, so its tally flag is null rather than false.
        /// The fader entries split the flag: FaderMsb expects no tally and FaderLsb does, as do the
        /// channel and plugin pots, while the scroll pot, jog wheel and keypad do not. The
        /// collection initializer adds entries one by one, so a repeated message key would throw
        /// during type initialisation. Any DawControlMessage not listed here has no HUI code, and
        /// ControllerCodeFromMessage throws for it.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToHuiCode = new Dictionary<DawControlMessage, DawMessageCodeInfo>
        {
            { DawControlMessage.Touched,            new DawMessageCodeInfo(Code(0, Led.Window8.FaderTouch)) },
            { DawControlMessage.Select,             new DawMessageCodeInfo(Code(0, Led.Window8.Select), true) },
            { DawControlMessage.Cut,                new DawMessageCodeInfo(Code(0, Led.Window8.Cut), true) },
            { DawControlMessage.Solo,               new DawMessageCodeInfo(Code(0, Led.Window8.Solo), true) },
            { DawControlMessage.AutoSw,             new DawMessageCodeInfo(Code(0, Led.Window8.Auto), true) },
            { DawControlMessage.ChVSel,             new DawMessageCodeInfo(Code(0, Led.Window8.Select2), true) },
            { DawControlMessage.Insert,             new DawMessageCodeInfo(Code(0, Led.Window8.DsrSel), true) },
            { DawControlMessage.RecReady,           new DawMessageCodeInfo(Code(0, Led.Window8.AudSel), true) },

            { DawControlMessage.FaderMsb,           new DawMessageCodeInfo(FaderMsbController, false) },
            { DawControlMessage.FaderLsb,           new DawMessageCodeInfo(FaderLsbController, true) },
            { DawControlMessage.ChVPot,             new DawMessageCodeInfo(VPotController, true) },
            { DawControlMessage.PluginVPot1,        new DawMessageCodeInfo(PluginVPotController, true) },
            { DawControlMessage.PluginVPot2,        new DawMessageCodeInfo(PluginVPotController + 1, true) },
            { DawControlMessage.PluginVPot3,        new DawMessageCodeInfo(PluginVPotController + 2, true) },
            { DawControlMessage.PluginVPot4,        new DawMessageCodeInfo(PluginVPotController + 3, true) },
            { DawControlMessage.PluginScrollVPot,   new DawMessageCodeInfo(PluginScrollVPotController, false) },
            { DawControlMessage.JogWheel,           new DawMessageCodeInfo(JogWheelController, false) },

            { DawControlMessage.EdCtrl,             new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Ctrl), true) },
            { DawControlMessage.EdShift,            new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Shift), true) },
            { DawControlMessage.EdMode,             new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Mode), true) },
            { DawControlMessage.EdUndo,             new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Undo), true) },
            { DawControlMessage.EdAlt,              new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Alt), true) },
            { DawControlMessage.EdOption,           new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Option), true) },
            { DawControlMessage.EdTool,             new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Tool), true) },
            { DawControlMessage.EdSave,             new DawMessageCodeInfo(Code(Zone.Keyboard, Led.Keyboard.Save), true) },

            { DawControlMessage.WsMix,              new DawMessageCodeInfo(Code(Zone.Window, Led.Window.Mix), true) },
            { DawControlMessage.WsEdit,             new DawMessageCodeInfo(Code(Zone.Window, Led.Window.Edit), true) },
            { DawControlMessage.WsTrans,            new DawMessageCodeInfo(Code(Zone.Window, Led.Window.Trans), true) },
            { DawControlMessage.WsMem,              new DawMessageCodeInfo(Code(Zone.Window, Led.Window.Mem), true) },
            { DawControlMessage.WsStatus,           new DawMessageCodeInfo(Code(Zone.Window, Led.Window.Status), true) },
            { DawControlMessage.WsAlt,              new DawMessageCodeInfo(Code(Zone.Window, Led.Window.Alt), true) },

            { DawControlMessage.BanksChanLeft,      new DawMessageCodeInfo(Code(Zone.Banks, Led.Banks.ChanLeft), true) },
            { DawControlMessage.BanksBankLeft,      new DawMessageCodeInfo(Code(Zone.Banks, Led.Banks.BankLeft), true) },
            { DawControlMessage.BanksChanRight,     new DawMessageCodeInfo(Code(Zone.Banks, Led.Banks.ChanRight), true) },
            { DawControlMessage.BanksBankRight,     new DawMessageCodeInfo(Code(Zone.Banks, Led.Banks.BankRight), true) },

            { DawControlMessage.CsOutput,           new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.Output), true) },
            { DawControlMessage.CsInput,            new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.Input), true) },
            { DawControlMessage.CsPan,              new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.Pan), true) },
            { DawControlMessage.CsSendE,            new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.SendE), true) },
            { DawControlMessage.CsSendD,            new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.SendD), true) },
            { DawControlMessage.CsSendC,            new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.SendC), true) },
            { DawControlMessage.CsSendB,            new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.SendB), true) },
            { DawControlMessage.CsSendA,            new DawMessageCodeInfo(Code(Zone.SendSelect, Led.SendSelect.SendA), true) },

            { DawControlMessage.CsAssign,           new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.Assign), true) },
            { DawControlMessage.CsDefault,          new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.Default), true) },
            { DawControlMessage.CsSuspend,          new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.Suspend), true) },
            { DawControlMessage.CsFlip,             new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.Flip), true) },
            { DawControlMessage.CsMute,             new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.Mute), true) },
            { DawControlMessage.CsBypass,           new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.Bypass), true) },
            { DawControlMessage.CsRdyAll,           new DawMessageCodeInfo(Code(Zone.AssignSelect, Led.AssignSelect.RdyAll), true) },

            { DawControlMessage.CursorDown,         new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Cursor.Down), true) },
            { DawControlMessage.CursorLeft,         new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Cursor.Left), true) },
            { DawControlMessage.CursorMode,         new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Cursor.Mode), true) },
            { DawControlMessage.CursorRight,        new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Cursor.Right), true) },
            { DawControlMessage.CursorUp,           new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Cursor.Up), true) },
            { DawControlMessage.TcScrub,            new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Transport.Scrub), true) },
            { DawControlMessage.TcShuttle,          new DawMessageCodeInfo(Code(Zone.CursorTransport, Led.Transport.Shuttle), true) },

            { DawControlMessage.TcRw,               new DawMessageCodeInfo(Code(Zone.Transport, Led.Transport.Rw), true) },
            { DawControlMessage.TcFw,               new DawMessageCodeInfo(Code(Zone.Transport, Led.Transport.Fw), true) },
            { DawControlMessage.TcStop,             new DawMessageCodeInfo(Code(Zone.Transport, Led.Transport.Stop), true) },
            { DawControlMessage.TcPlay,             new DawMessageCodeInfo(Code(Zone.Transport, Led.Transport.Play), true) },
            { DawControlMessage.TcRec,              new DawMessageCodeInfo(Code(Zone.Transport, Led.Transport.Rec), true) },

            { DawControlMessage.TcRtz,              new DawMessageCodeInfo(Code(Zone.TransportEdit, Led.TransportEdit.Rtz), true) },
            { DawControlMessage.TcEnd,              new DawMessageCodeInfo(Code(Zone.TransportEdit, Led.TransportEdit.End), true) },
            { DawControlMessage.TcOnLine,           new DawMessageCodeInfo(Code(Zone.TransportEdit, Led.TransportEdit.OnLine), true) },
            { DawControlMessage.TcLoop,             new DawMessageCodeInfo(Code(Zone.TransportEdit, Led.TransportEdit.Loop), true) },
            { DawControlMessage.TcPunch,            new DawMessageCodeInfo(Code(Zone.TransportEdit, Led.TransportEdit.Punch), true) },

            { DawControlMessage.TcAud,              new DawMessageCodeInfo(Code(Zone.TransportEditAudition, Led.TransportEditAudition.Aud), true) },
            { DawControlMessage.TcPre,              new DawMessageCodeInfo(Code(Zone.TransportEditAudition, Led.TransportEditAudition.Pre), true) },
            { DawControlMessage.TcIn,               new DawMessageCodeInfo(Code(Zone.TransportEditAudition, Led.TransportEditAudition.In), true) },
            { DawControlMessage.TcOut,              new DawMessageCodeInfo(Code(Zone.TransportEditAudition, Led.TransportEditAudition.Out), true) },
            { DawControlMessage.TcPost,             new DawMessageCodeInfo(Code(Zone.TransportEditAudition, Led.TransportEditAudition.Post), true) },

            // The keypad has no LEDs. Its three zones lay the keys out as on the HUI itself.
            { DawControlMessage.Kp0,                new DawMessageCodeInfo(Code(Zone.KeypadA, 0), false) },
            { DawControlMessage.Kp1,                new DawMessageCodeInfo(Code(Zone.KeypadA, 1), false) },
            { DawControlMessage.Kp4,                new DawMessageCodeInfo(Code(Zone.KeypadA, 2), false) },
            { DawControlMessage.Kp2,                new DawMessageCodeInfo(Code(Zone.KeypadA, 3), false) },
            { DawControlMessage.Kp5,                new DawMessageCodeInfo(Code(Zone.KeypadA, 4), false) },
            { DawControlMessage.KpPoint,            new DawMessageCodeInfo(Code(Zone.KeypadA, 5), false) },
            { DawControlMessage.Kp3,                new DawMessageCodeInfo(Code(Zone.KeypadA, 6), false) },
            { DawControlMessage.Kp6,                new DawMessageCodeInfo(Code(Zone.KeypadA, 7), false) },
            { DawControlMessage.KpEnter,            new DawMessageCodeInfo(Code(Zone.KeypadB, 0), false) },
            { DawControlMessage.KpPlus,             new DawMessageCodeInfo(Code(Zone.KeypadB, 1), false) },
            { DawControlMessage.Kp7,                new DawMessageCodeInfo(Code(Zone.KeypadC, 0), false) },
            { DawControlMessage.Kp8,                new DawMessageCodeInfo(Code(Zone.KeypadC, 1), false) },
            { DawControlMessage.Kp9,                new DawMessageCodeInfo(Code(Zone.KeypadC, 2), false) },
            { DawControlMessage.KpMinus,            new DawMessageCodeInfo(Code(Zone.KeypadC, 3), false) },
            { DawControlMessage.KpClr,              new DawMessageCodeInfo(Code(Zone.KeypadC, 4), false) },
            { DawControlMessage.KpEquals,           new DawMessageCodeInfo(Code(Zone.KeypadC, 5), false) },
            { DawControlMessage.KpSlash,            new DawMessageCodeInfo(Code(Zone.KeypadC, 6), false) },
            { DawControlMessage.KpAsterisk,         new DawMessageCodeInfo(Code(Zone.KeypadC, 7), false) },

            { DawControlMessage.AePlugin,           new DawMessageCodeInfo(Code(Zone.AutoEnable, Led.AutoEnable.Plugin), true) },
            { DawControlMessage.AePan,              new DawMessageCodeInfo(Code(Zone.AutoEnable, Led.AutoEnable.Pan), true) },
            { DawControlMessage.AeFader,            new DawMessageCodeInfo(Code(Zone.AutoEnable, Led.AutoEnable.Fader), true) },
            { DawControlMessage.AeSendMute,         new DawMessageCodeInfo(Code(Zone.AutoEnable, Led.AutoEnable.SendMute), true) },
            { DawControlMessage.AeSend,             new DawMessageCodeInfo(Code(Zone.AutoEnable, Led.AutoEnable.Send), true) },
            { DawControlMessage.AeMute,             new DawMessageCodeInfo(Code(Zone.AutoEnable, Led.AutoEnable.Mute), true) },

            { DawControlMessage.AmTrim,             new DawMessageCodeInfo(Code(Zone.AutoMode, Led.AutoMode.Trim), true) },
            { DawControlMessage.AmLatch,            new DawMessageCodeInfo(Code(Zone.AutoMode, Led.AutoMode.Latch), true) },
            { DawControlMessage.AmRead,             new DawMessageCodeInfo(Code(Zone.AutoMode, Led.AutoMode.Read), true) },
            { DawControlMessage.AmOff,              new DawMessageCodeInfo(Code(Zone.AutoMode, Led.AutoMode.Off), true) },
            { DawControlMessage.AmWrite,            new DawMessageCodeInfo(Code(Zone.AutoMode, Led.AutoMode.Write), true) },
            { DawControlMessage.AmTouch,            new DawMessageCodeInfo(Code(Zone.AutoMode, Led.AutoMode.Touch), true) },

            { DawControlMessage.StPhase,            new DawMessageCodeInfo(Code(Zone.Status, Led.Status.Phase), true) },
            { DawControlMessage.StMonitor,          new DawMessageCodeInfo(Code(Zone.Status, Led.Status.Monitor), true) },
            { DawControlMessage.StAuto,             new DawMessageCodeInfo(Code(Zone.Status, Led.Status.Auto), true) },
            { DawControlMessage.StSuspend,          new DawMessageCodeInfo(Code(Zone.Status, Led.Status.Suspend), true) },
            { DawControlMessage.StCreate,           new DawMessageCodeInfo(Code(Zone.Status, Led.Status.Create), true) },
            { DawControlMessage.StGroup,            new DawMessageCodeInfo(Code(Zone.Status, Led.Status.Group), true) },

            { DawControlMessage.EdPaste,            new DawMessageCodeInfo(Code(Zone.Edit, Led.Edit.Paste), true) },
            { DawControlMessage.EdCut,              new DawMessageCodeInfo(Code(Zone.Edit, Led.Edit.Cut), true) },
            { DawControlMessage.EdCapture,          new DawMessageCodeInfo(Code(Zone.Edit, Led.Edit.Capture), true) },
            { DawControlMessage.EdDelete,           new DawMessageCodeInfo(Code(Zone.Edit, Led.Edit.Delete), true) },
            { DawControlMessage.EdCopy,             new DawMessageCodeInfo(Code(Zone.Edit, Led.Edit.Copy), true) },
            { DawControlMessage.EdSeparate,         new DawMessageCodeInfo(Code(Zone.Edit, Led.Edit.Separate), true) },

            { DawControlMessage.F1,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function1), true) },
            { DawControlMessage.F2,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function2), true) },
            { DawControlMessage.F3,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function3), true) },
            { DawControlMessage.F4,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function4), true) },
            { DawControlMessage.F5,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function5), true) },
            { DawControlMessage.F6,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function6), true) },
            { DawControlMessage.F7,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function7), true) },
            { DawControlMessage.F8,                 new DawMessageCodeInfo(Code(Zone.Function, Led.FunctionKey.Function8), true) },

            { DawControlMessage.PluginInsertParam,  new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.InsertParam), true) },
            { DawControlMessage.PluginAssign,       new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Assign), true) },
            { DawControlMessage.PluginSel1,         new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Sel1), true) },
            { DawControlMessage.PluginSel2,         new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Sel2), true) },
            { DawControlMessage.PluginSel3,         new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Sel3), true) },
            { DawControlMessage.PluginSel4,         new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Sel4), true) },
            { DawControlMessage.PluginBypass,       new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Bypass), true) },
            { DawControlMessage.PluginCompare,      new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Compare), true) },
            { DawControlMessage.PluginUnknown1,     new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Unknown1), true) },
            { DawControlMessage.PluginUnknown2,     new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Unknown2), true) },
            { DawControlMessage.PluginUnknown3,     new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Unknown3), true) },
            { DawControlMessage.PluginUnknown4,     new DawMessageCodeInfo(Code(Zone.PluginControl, Led.PluginControl.Unknown4), true) },
        };

        /// <summary>
        /// The controllers the DAW moves faders and lights V-Pot rings with, and the message and
        /// strip each stands for.
        /// </summary>
        private static readonly Dictionary<int, ControlMessageAndIndex> s_controllerToFaderOrKnob = MakeControllerToFaderOrKnob();

        /// <summary>
        /// Builds the incoming controller table once, from the static field initializer. Entries
        /// carry the strip as their index; the plugin rings belong to no strip and carry index 0.
        /// </summary>
        private static Dictionary<int, ControlMessageAndIndex> MakeControllerToFaderOrKnob()
        {
            // The key is the controller number alone, with no MIDI channel in it.
            var lookup = new Dictionary<int, ControlMessageAndIndex>();
            // One pass per strip on a port, 0 to NumPortChannels - 1. If NumPortChannels grew past
            // 8, the channel ring controllers would reach 0x18 and collide with the plugin rings
            // added below.
            for (int chan = 0; chan < DawProtocolHandler.NumPortChannels; chan++)
            {
                // Strip 3, for example, gets 0x03 as FaderMsb, 0x23 as FaderLsb and 0x13 as
                // ChVPot, each with index 3.
                lookup.Add(FaderMsbController + chan, new ControlMessageAndIndex(DawControlMessage.FaderMsb, chan));
                lookup.Add(FaderLsbController + chan, new ControlMessageAndIndex(DawControlMessage.FaderLsb, chan));
                // ChVPot is keyed by the ring base 0x10 here, not by the 0x40 base the outgoing
                // table sends the pot on.
                lookup.Add(VPotRingController + chan, new ControlMessageAndIndex(DawControlMessage.ChVPot, chan));
            }

            // The four plugin rings take consecutive controllers 0x18 to 0x1B, in the order
            // PluginVPot1 to PluginVPot4.
            lookup.Add(PluginVPotRingController, new ControlMessageAndIndex(DawControlMessage.PluginVPot1, 0));
            lookup.Add(PluginVPotRingController + 1, new ControlMessageAndIndex(DawControlMessage.PluginVPot2, 0));
            lookup.Add(PluginVPotRingController + 2, new ControlMessageAndIndex(DawControlMessage.PluginVPot3, 0));
            lookup.Add(PluginVPotRingController + 3, new ControlMessageAndIndex(DawControlMessage.PluginVPot4, 0));
            // Dictionary.Add throws on a key already present, so a clash with any controller above
            // fails the type's initialisation rather than overwriting an entry.
            lookup.Add(PluginScrollVPotRingController, new ControlMessageAndIndex(DawControlMessage.PluginScrollVPot, 0));
            // With eight strips the table holds 8 × 3 + 5 = 29 entries.
            return lookup;
        }

        /// <summary>
        /// The HUI code of a message the surface sends. A message HUI has no key or controller for
        /// throws, so nothing is sent for it.
        /// </summary>
        public static int ControllerCodeFromMessage(this DawControlMessage msg, out bool? tallyExpected)
        {
            // A message missing from the outgoing table falls through to the trace and throw
            // below.
            if (s_messageToHuiCode.TryGetValue(msg, out DawMessageCodeInfo codeInfo))
            {
                // tallyExpected is assigned only on this path; the throw below returns no value,
                // so callers see it only for a message the table knows. Its null case comes from
                // entries built without a flag, such as Touched.
                tallyExpected = codeInfo.TallyExpected;
                // For a per-strip key this is strip 0's code; Select, for instance, returns
                // Code(0, Led.Window8.Select), which is just the port value because zone 0 adds
                // nothing to the high byte. Fader and pot messages return the bare controller,
                // such as 0x40 for ChVPot.
                return codeInfo.MessageCode;
            }

            // Traced as an Error before throwing, so the failed lookup is logged even where a
            // caller catches the exception.
            s_trace.TraceEvent(TraceEventType.Error, 0, "ControllerCodeFromMessage: HUI has no code for {0}.", msg);
            // The exception's actual value is the message itself, so the trace and the exception
            // name the same message.
            throw new ArgumentOutOfRangeException(nameof(msg), msg, "HUI has no code for this message.");
        }

        /// <summary>
        /// The fader or V-Pot message a controller from the DAW carries, or null for any other
        /// controller.
        /// </summary>
        public static ControlMessageAndIndex GetFaderOrKnobMessageFromController(int controller)
        {
            // A ring or fader controller maps to its message and strip, for instance 0x1A to
            // PluginVPot3 with index 0 and 0x25 to FaderLsb with index 5; any other number, such
            // as the jog wheel's 0x0D or the outgoing pot base 0x40, returns null, which callers
            // must check for.
            return s_controllerToFaderOrKnob.TryGetValue(controller, out ControlMessageAndIndex faderOrKnob) ? faderOrKnob : null;
        }
    }
}
