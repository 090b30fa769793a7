/*
 * Turns abstract DAW control messages and values into MIDI sequences in HUI form, and reports
 * through an out flag whether a tally reply is expected. BuildSendMessageMidiSequence is the entry
 * point. It picks an encoder by message kind: a two-CC zone/port pair for switches, a relative
 * knob delta, a touch pair, or a 10-bit fader value split over two CCs. Messages with no direct
 * encoding fall back to BuildSwitchCompoundMidiSequence. That builder expresses shortcuts as
 * ordered modifier-and-button taps, assembled by calling back into the entry point, with transmit
 * delays between steps. The only per-instance state is the marker counter used by
 * Prev/Next/GotoMarker1; the active-sense sequence and the fader gain law are shared statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
	/// <summary>
	/// Each instance keeps its own marker counter, so marker navigation through two different
	/// builders advances independently.
	/// </summary>
	public class HuiMidiSequenceBuilder
	{
		/// <summary>
		/// Soft errors go here instead of throwing: invalid value types and unknown messages are
		/// logged and the builder returns null.
		/// </summary>
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HuiMidiSequenceBuilder");

		/// <summary>
		/// Created on first use by MakeActiveSenseMsg, then shared by every instance and caller.
		/// </summary>
		private static MidiSequence s_activeSenseMidiSequence = null;
		/// <summary>
		/// Shared by all instances and used only on the fader path, to turn a dB value into a HUI
		/// fader position.
		/// </summary>
		private static readonly DawFaderGainLaw s_huiFaderGainLaw = new DawFaderGainLaw(DawType.HUI);

		/// <summary>
		/// Marker number last requested by Prev/Next/GotoMarker1. It never drops below 1 because
		/// Prev clamps and GotoMarker1 resets, but Next has no upper limit.
		/// </summary>
		private int m_currentMarker;

		public HuiMidiSequenceBuilder()
		{
			// Starting at 1 means the first Next requests marker 2 and the first Prev stays on
			// marker 1.
			m_currentMarker = 1;
		}


		/// <summary>
		/// Discards the tally expectation; returns null in the same cases as the full overload.
		/// </summary>
		public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value)
		{
			bool? tallyExpected;
			return BuildSendMessageMidiSequence(channel, msg, value, out tallyExpected);
		}

		/// <summary>
		/// Returns null for unknown messages or values of the wrong type, and tallyExpected is null
		/// whenever the result is null. On success tallyExpected holds what
		/// ControllerCodeFromMessage reported for the code used, or false for compound sequences.
		/// </summary>
		public MidiSequence BuildSendMessageMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
		{
			MidiSequence retSeq = null;
			// Set up front so any path that builds nothing leaves the out value null.
			tallyExpected = null;
			switch (msg)
			{
				case DawControlMessage.ActiveSensing:
					retSeq = MakeActiveSenseMsg();
					break;
				case DawControlMessage.Solo:
				case DawControlMessage.Cut:
				case DawControlMessage.RecReady:
				case DawControlMessage.Insert:
				case DawControlMessage.ChVSel:
				case DawControlMessage.AutoSw:
				case DawControlMessage.Select:
					// Per-strip switches add the channel to the high byte of the code, which is
					// the zone. Example: a code of 0x0002 on channel 3 becomes 0x0302, sent by
					// MakeSwitchMsg as CC 15 = 3 then CC 47 = 0x42 on press or 0x02 on release.
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected) + (0x0100 * channel), value);
					break;
				case DawControlMessage.Fader:
					// Fader values must be dB doubles. Any other type leaves retSeq null, so the
					// request falls to the compound builder, which has no Fader case, and the
					// error trace fires.
					DoubleDawControlValue faderValue = value as DoubleDawControlValue;
					if (faderValue != null)
					{
						// The position is a 10-bit value, split below into a 7-bit MSB and an LSB
						// whose upper bits carry the remaining three bits.
						int posValue = s_huiFaderGainLaw.DbToDawFaderPos(faderValue.Value);
						s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, "GetFaderPositionMidiMessage building MidiSequence with position value {0}", posValue);

						int msb, lsb;
						TenBitValueToSevenBitMsbLsb(posValue, out msb, out lsb);
						// The MSB goes out before the LSB, each on its own controller code plus
						// the channel. Only the FaderLsb lookup sets tallyExpected; the MSB
						// lookup's flag is thrown away.
						retSeq = new MidiSequence(MakeCcMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(DawControlMessage.FaderMsb, out bool? dummy), (DawControlValue)new IntDawControlValue(msb), channel),
															MakeCcMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(DawControlMessage.FaderLsb, out tallyExpected), (DawControlValue)new IntDawControlValue(lsb), channel));
					}
					break;
				case DawControlMessage.Touched:
					// Touch needs a BoolDawControlValue. The code plus channel becomes the zone of
					// a zone/port pair.
					retSeq = MakeTouchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
					break;
				case DawControlMessage.ChVPot:
					tallyExpected = true;
					// Knob deltas need an IntDawControlValue, and the channel is added to the
					// controller code, so each strip's pot gets its own CC number.
					retSeq = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
					break;
				// From here on, global switches use the controller code as is and ignore the
				// channel argument, so they address the same zone whatever strip is given.
				case DawControlMessage.TcRw:
				case DawControlMessage.TcFw:
				case DawControlMessage.TcStop:
				case DawControlMessage.TcPlay:
				case DawControlMessage.TcRec:
				case DawControlMessage.TcNudgeRight:
				case DawControlMessage.TcNudgeLeft:
				case DawControlMessage.FootPlay:
				case DawControlMessage.FootRec:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
				case DawControlMessage.JogWheel:
					retSeq = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value); // Hardware always sent on channel 0
					break;
				case DawControlMessage.TcScrub:
				case DawControlMessage.TcShuttle:
				case DawControlMessage.CursorMode:
				case DawControlMessage.CursorUp:
				case DawControlMessage.CursorDown:
				case DawControlMessage.CursorLeft:
				case DawControlMessage.CursorRight:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
				case DawControlMessage.KpEnter:
				case DawControlMessage.KpClr:
				case DawControlMessage.KpEquals:
				case DawControlMessage.KpSlash:
				case DawControlMessage.KpAsterisk:
				case DawControlMessage.KpMinus:
				case DawControlMessage.KpPlus:
				case DawControlMessage.KpPoint:
				case DawControlMessage.Kp0:
				case DawControlMessage.Kp1:
				case DawControlMessage.Kp2:
				case DawControlMessage.Kp3:
				case DawControlMessage.Kp4:
				case DawControlMessage.Kp5:
				case DawControlMessage.Kp6:
				case DawControlMessage.Kp7:
				case DawControlMessage.Kp8:
				case DawControlMessage.Kp9:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
				case DawControlMessage.TcAud:
				case DawControlMessage.TcPre:
				case DawControlMessage.TcIn:
				case DawControlMessage.TcOut:
				case DawControlMessage.TcPost:
				case DawControlMessage.TcRtz:
				case DawControlMessage.TcEnd:
				case DawControlMessage.TcLoop:
				case DawControlMessage.TcPunch:
				case DawControlMessage.TcOnLine:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
				case DawControlMessage.WsEdit:
				case DawControlMessage.WsMix:
				case DawControlMessage.WsMem:
				case DawControlMessage.WsTrans:
				case DawControlMessage.WsStatus:
				case DawControlMessage.WsAlt:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
				case DawControlMessage.BanksBankLeft:
				case DawControlMessage.BanksBankRight:
				case DawControlMessage.BanksChanLeft:
				case DawControlMessage.BanksChanRight:
				case DawControlMessage.F1:
				case DawControlMessage.F2:
				case DawControlMessage.F3:
				case DawControlMessage.F4:
				case DawControlMessage.F5:
				case DawControlMessage.F6:
				case DawControlMessage.F7:
				case DawControlMessage.F8:
				case DawControlMessage.CsRdyAll:
				case DawControlMessage.CsSuspend:
				case DawControlMessage.CsDefault:
				case DawControlMessage.CsBypass:
				case DawControlMessage.CsMute:
				case DawControlMessage.CsAssign:
				case DawControlMessage.CsOutput:
				case DawControlMessage.CsInput:
				case DawControlMessage.CsPan:
				case DawControlMessage.CsSendA:
				case DawControlMessage.CsSendB:
				case DawControlMessage.CsSendC:
				case DawControlMessage.CsSendD:
				case DawControlMessage.CsSendE:
				case DawControlMessage.PluginInsertParam:
				case DawControlMessage.PluginSel1:
				case DawControlMessage.PluginSel2:
				case DawControlMessage.PluginSel3:
				case DawControlMessage.PluginSel4:
				case DawControlMessage.PluginCompare:
				case DawControlMessage.PluginBypass:
				case DawControlMessage.PluginAssign:
				case DawControlMessage.EdCtrl:
				case DawControlMessage.EdShift:
				case DawControlMessage.EdMode:
				case DawControlMessage.EdUndo:
				case DawControlMessage.EdAlt:
				case DawControlMessage.EdOption:
				case DawControlMessage.EdTool:
				case DawControlMessage.EdSave:
				case DawControlMessage.EdPaste:
				case DawControlMessage.EdCut:
				case DawControlMessage.EdCapture:
				case DawControlMessage.EdDelete:
				case DawControlMessage.EdCopy:
				case DawControlMessage.EdSeparate:
				case DawControlMessage.StPhase:
				case DawControlMessage.StMonitor:
				case DawControlMessage.StAuto:
				case DawControlMessage.StSuspend:
				case DawControlMessage.StCreate:
				case DawControlMessage.StGroup:
				case DawControlMessage.AmTrim:
				case DawControlMessage.AmLatch:
				case DawControlMessage.AmRead:
				case DawControlMessage.AmOff:
				case DawControlMessage.AmWrite:
				case DawControlMessage.AmTouch:
				case DawControlMessage.AePlugin:
				case DawControlMessage.AePan:
				case DawControlMessage.AeFader:
				case DawControlMessage.AeSendMute:
				case DawControlMessage.AeSend:
				case DawControlMessage.AeMute:
				case DawControlMessage.CsFlip:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
				case DawControlMessage.PluginVPot1:
				case DawControlMessage.PluginVPot2:
				case DawControlMessage.PluginVPot3:
				case DawControlMessage.PluginVPot4:
				case DawControlMessage.PluginScrollVPot:
					// Unlike the jog wheel, the plugin pots add the channel to the code.
					retSeq = MakeKnobMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value, channel);
					break;
				case DawControlMessage.PluginUnknown1:
				case DawControlMessage.PluginUnknown2:
				case DawControlMessage.PluginUnknown3:
				case DawControlMessage.PluginUnknown4:
					retSeq = MakeSwitchMsg(DawControlMessageHuiEx.ControllerCodeFromMessage(msg, out tallyExpected), value);
					break;
			}

			if (retSeq == null) // try the extended message processing and see if we can handle it
			{
				// Also reached when a listed message got a value of the wrong type. The compound
				// builder handles only its own messages, so that case still ends null.
				retSeq = BuildSwitchCompoundMidiSequence(channel, msg, value, out tallyExpected);
			}

			if (retSeq == null) // Can't handle this still so give a soft error
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error: can't build unknown HUI message: {0}", msg.ToDescription());
				// Overwrites whatever a failed build left, keeping the rule that a null result
				// carries a null tally.
				tallyExpected = null;
			}
			return retSeq;
		}

		/// <summary>
		/// Compound messages are sequences of commands that achieve some function that can't be mapped to a single command
		/// e.g. gotoMarker3, if gotoMarker3 is a function that needs to press some buttons and operate a number pad, 
		/// we can form a sequence of commands to achieve the desired result
		/// </summary>
		/// <param name="channel"></param>
		/// <param name="msg"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		private MidiSequence BuildSwitchCompoundMidiSequence(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
		{
			// Only an explicit Press counts. A Release, or any non-switch value, builds an empty
			// but non-null sequence below, so releasing a shortcut sends no MIDI yet still reports
			// success.
			bool press = (value is SwitchDawControlValue) && ((SwitchDawControlValue)value).Value == SwitchDawControlValue.SwitchAction.Press;
			MidiSequence retSeq = null;

			switch (msg)
			{
				// Each shortcut presses its modifiers on channel 0, inserts a delay message, and
				// taps the target button on the requested channel. It then releases the modifiers
				// in reverse order. The tally flags of the inner calls are ignored.
				case DawControlMessage.ToStart:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcRtz, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcRtz, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.ToEnd:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.Fill:
					// Fill holds two modifiers, Shift then Ctrl, and releases Ctrl before Shift.
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.TcEnd, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdCtrl, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.FaderToZero:
					// Unlike the Option-based shortcuts, this one has no delay step: the CsDefault
					// press is followed directly by the Select tap.
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.ClearSolos:
					// ClearSolos, ClearMutes, RecRdyAll and SelectAll share one pattern: Option
					// held, delay, then a tap of the strip button on the given channel.
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Solo, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.ClearMutes:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Cut, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.RecRdyAll:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.RecReady, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.SelectAll:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.AllFaderToZero:
					// Wraps the FaderToZero steps inside an Option hold; SelFadersToZero below
					// adds Shift as a second outer modifier.
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.SelFadersToZero:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Press),
						new MidiSequence(new PriroraMidiTxDelayMessage(20)),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.Select, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdShift, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.EdOption, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.VSelectSetDefault:
					retSeq = press ? new MidiSequence(BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.ChVSel, SwitchDawControlValue.Press),
						BuildSendMessageMidiSequence(channel, DawControlMessage.ChVSel, SwitchDawControlValue.Release),
						BuildSendMessageMidiSequence(0, DawControlMessage.CsDefault, SwitchDawControlValue.Release)) : new MidiSequence();
					break;
				case DawControlMessage.Prev:
				case DawControlMessage.Next:
				case DawControlMessage.GotoMarker1:
					if (press)
					{
						// Example: at marker 3, Next gives 4 and Prev gives 2; at marker 1, Prev
						// stays 1. The counter moves only on press, so a release never shifts it.
						m_currentMarker = msg == DawControlMessage.GotoMarker1 ? 1 : msg == DawControlMessage.Next ? m_currentMarker + 1 : Math.Max(m_currentMarker - 1, 1);
						// The sequence uses the updated counter, so the counter already holds the
						// new marker even if the caller never sends the result.
						retSeq = MakeGotoMarkerDawControlMessage(m_currentMarker);
					}
					else
					{
						retSeq = new MidiSequence();
					}
					break;
			}
			// Compound results never expect a tally; null here tells the caller the message is
			// unknown to both builders.
			tallyExpected = retSeq != null ? (bool?)false : null;
			return retSeq;
		}

		/// <summary>
		/// Builds keypad entry on channel 0 in the form point, digits, point for the given marker
		/// number.
		/// </summary>
		private MidiSequence MakeGotoMarkerDawControlMessage(int markerNumber)
		{
			MidiSequence retSeq = new MidiSequence();
			List<int> markerNumberDigits = new List<int>();
			// Digits are collected most significant first by inserting each remainder at the
			// front. Example 12: i=12 inserts 2 giving [2]; i=1 inserts 1 giving [1,2]; i=0 stops.
			// A markerNumber of 0 or less yields no digits, leaving just the two point taps.
			for (int i = markerNumber; i > 0; i = i / 10) // handle the numbers
			{
				markerNumberDigits.Insert(0, i % 10);
			}
			// Every key is sent as a press followed by its release, so each one is a complete tap.
			retSeq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Press));
			retSeq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Release));
			foreach (var num in markerNumberDigits)
			{
				// The helper maps the digit 0 to 9 onto its keypad message.
				retSeq.Add(BuildSendMessageMidiSequence(0, DawControlMessageHelpers.GetKeypadNumDawControlMessage(num), SwitchDawControlValue.Press));
				retSeq.Add(BuildSendMessageMidiSequence(0, DawControlMessageHelpers.GetKeypadNumDawControlMessage(num), SwitchDawControlValue.Release));
			}
			retSeq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Press));
			retSeq.Add(BuildSendMessageMidiSequence(0, DawControlMessage.KpPoint, SwitchDawControlValue.Release));
			return retSeq;
		}


		#region Msg Helpers
		/// <summary>
		/// Creates the sequence once and returns that same instance each time. Callers share it, so
		/// adding to it would change it for every later caller.
		/// </summary>
		public static MidiSequence MakeActiveSenseMsg()
		{
			if (s_activeSenseMidiSequence == null)
			{
				s_activeSenseMidiSequence = new MidiSequence(new NoteOnMessage(0, 0, 127)); // Using the interpretation of HUI Driver
			}
			return s_activeSenseMidiSequence;
		}

		/// <summary>
		/// The code's high byte is the zone, sent as CC 15, and its low byte is the port, sent as
		/// CC 47 with bit 0x40 set for press. Bits above the low 16 are masked off. Example: 0x0305
		/// on press gives CC15=3, CC47=0x45; on release CC47=0x05.
		/// </summary>
		private static MidiSequence MakeSwitchMsg(int ptoolsCode, bool switchPress)
		{
			int val = ptoolsCode;
			int cc = (val & 0xFF00) >> 8;
			int switchVal = val & 0xFF;

			return new MidiSequence(new ControlChangeMessage(0, 15, cc), new ControlChangeMessage(0, 47, switchPress ? switchVal | 0x40 : switchVal));
		}

		/// <summary>
		/// Accepts only a SwitchDawControlValue; anything else, including null, is logged and
		/// yields null.
		/// </summary>
		private static MidiSequence MakeSwitchMsg(int ptoolsCode, DawControlValue value)
		{
			MidiSequence retSeq = null;
			SwitchDawControlValue sValue = value as SwitchDawControlValue;
			if (sValue == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MakeSwitchMsg: passed invalid value {0} for code {1}.", value, ptoolsCode);
			}
			else
			{
				var switchPress = sValue.Value == SwitchDawControlValue.SwitchAction.Press;

				retSeq = MakeSwitchMsg(ptoolsCode, switchPress);
			}
			return retSeq;
		}

		/// <summary>
		/// The magnitude is divided by 4 with truncation and capped at 31, and bit 0x40 marks a
		/// positive or zero direction. Example: +10 becomes 2, sent as 0x42; −10 becomes 0x02; 200
		/// becomes 50, capped to 31, sent as 0x5F. Deltas from −3 to 3 lose their magnitude. The CC
		/// number is the code plus the channel.
		/// </summary>
		private static MidiSequence MakeKnobMsg(int pToolsCode, int value, int chan = 1)
		{
			int opcode = pToolsCode + chan;
			var negative = value < 0;
			if (negative)
			{
				value = Math.Abs(value);
			}
			value = value / 4;
			if (value > 31)
			{
				value = 31;
			}
			return new MidiSequence(new ControlChangeMessage(0, opcode, !negative ? value | 0x40 : value));
		}

		/// <summary>
		/// Its default channel of 0 differs from the int overload's 1, so a caller that omits the
		/// channel gets the bare code as the CC number.
		/// </summary>
		private static MidiSequence MakeKnobMsg(int pToolsCode, DawControlValue value, int chan = 0)
		{
			MidiSequence retSeq = null;
			IntDawControlValue ivalue = value as IntDawControlValue;
			if (ivalue == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MakeKnobMsg: passed invalid value {0} for code {1}.", value, pToolsCode);
			}
			else
			{
				int val = ivalue.Value;

				retSeq = MakeKnobMsg(pToolsCode, val, chan);
			}
			return retSeq;
		}

		/// <summary>
		/// The CC number is the code plus the channel and the value is sent unchanged; the fader
		/// split keeps its MSB and LSB within 0–127.
		/// </summary>
		private static MidiSequence MakeCcMsg(int pToolsCode, int value, int chan = 1)
		{
			int opcode = pToolsCode + chan;
			return new MidiSequence(new ControlChangeMessage(0, opcode, value));
		}

		/// <summary>
		/// Requires an IntDawControlValue, which is why the fader path wraps its MSB and LSB in
		/// one.
		/// </summary>
		private static MidiSequence MakeCcMsg(int pToolsCode, DawControlValue value, int chan = 1)
		{
			MidiSequence retSeq = null;
			IntDawControlValue ivalue = value as IntDawControlValue;
			if (ivalue == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MakeCcMsg: passed invalid value {0} for code {1}.", value, pToolsCode);
			}
			else
			{
				int val = ivalue.Value;

				retSeq = MakeCcMsg(pToolsCode, val, chan);
			}
			return retSeq;
		}

		/// <summary>
		/// Unlike a switch, the code plus the channel forms the zone sent as CC 15, and CC 47
		/// carries only 0x40 for touched or 0 for released, so the port bits are always 0.
		/// </summary>
		private static MidiSequence MakeTouchMsg(int pToolsCode, bool touched, int chan = 1)
		{
			int opcode = pToolsCode + chan;
			return new MidiSequence(new ControlChangeMessage(0, 15, opcode), new ControlChangeMessage(0, 47, touched ? 0x40 : 0));
		}

		private static MidiSequence MakeTouchMsg(int pToolsCode, DawControlValue value, int chan = 1)
		{
			MidiSequence retSeq = null;
			BoolDawControlValue bvalue = value as BoolDawControlValue;
			if (bvalue == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MakeTouchMsg: passed invalid value {0} for code {1}.", value, pToolsCode);
			}
			else
			{
				bool val = bvalue.Value;

				retSeq = MakeTouchMsg(pToolsCode, val, chan);
			}
			return retSeq;
		}
		#endregion


		#region Fader helpers
		/// <summary>
		/// Convert a msb and lsb into a 10 bit integer
		/// </summary>
		/// <param name="msb"></param>
		/// <param name="lsb"></param>
		/// <returns></returns>
		public static int CombineLsbMsbToTenBitValue(int msb, int lsb)
		{
			return (msb << 3) + (lsb >> 4);
		}

		/// <summary>
		/// Split a 10 bit integer into lsb and msb for HUI Faders
		/// </summary>
		/// <param name="val">The integer value to split</param>
		/// <param name="msb">The most significant bits of the value</param>
		/// <param name="lsb">The least significant bits of the value</param>
		/// <param name="bodgeMaxValTo14Bit">In a bit of a bodge, HUI fader values are only 9.5 bits, so we bodge this to send 14 bits instead</param>
		public static void TenBitValueToSevenBitMsbLsb(int val, out int msb, out int lsb, bool bodgeMaxValTo14Bit = false)
		{
			// The MSB takes bits 9–3 and the LSB carries bits 2–0 moved up into its bits 6–4, so
			// both fit 7-bit MIDI data. Inputs outside 0–1023 lose every bit above bit 9. Example:
			// 500 (0x1F4) gives msb 62, lsb 64; 1023 gives msb 127, lsb 112.
			msb = (val & 0x3F8) >> 3;
			lsb = (val & 0x07) << 4;
			// With the flag set, only the exact value 1023 fills the low nibble, turning lsb 112
			// into 127 so the pair reads as full scale. CombineLsbMsbToTenBitValue still returns
			// 1023 because it drops that nibble. The fader path in BuildSendMessageMidiSequence
			// leaves the flag off.
			if (bodgeMaxValTo14Bit && val == 1023) // only raw positioning messages need this correction
			{
				lsb |= 0x0F;
			}
		}

		#endregion
	}
}
