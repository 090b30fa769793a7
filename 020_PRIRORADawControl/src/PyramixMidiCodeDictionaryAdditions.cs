/*
 * Builds a McuMidiCodeDictionary from a Pyramix table mapping each listed DawControlMessage to a
 * DawMessageCodeInfo of a hex code and a flag. The table is passed straight to the base
 * constructor and holds no other logic.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
	public class PyramixMidiCodeDictionaryAdditions : McuMidiCodeDictionary
	{
		/// <summary>
		/// The static table is built once by the type initializer, before this constructor first
		/// runs, and every instance shares it.
		/// </summary>
		public PyramixMidiCodeDictionaryAdditions()
			: base(s_messageToMidiNoteOn)
		{
		}

		/// <summary>
		/// Seven messages get int.MaxValue with a null flag, a value outside the 0 to 127 range of
		/// a MIDI note number. The remaining entries carry distinct codes, so no two messages share
		/// a note.
		/// </summary>
		private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn = new Dictionary<DawControlMessage, DawMessageCodeInfo> {
			{DawControlMessage.AssignSend, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.AssignEQ, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.AssignTrack, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.AssignPlugin, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.Marker, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.GlobalView, new DawMessageCodeInfo(int.MaxValue, null)},
			{DawControlMessage.AmOff, new DawMessageCodeInfo(0x33, true)},
			{DawControlMessage.ViewMidiTracks, new DawMessageCodeInfo(0x3E, false)},
			{DawControlMessage.ViewInputs, new DawMessageCodeInfo(0x3F, false)},
			{DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40, false)},
			{DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41, false)},
			{DawControlMessage.ViewAux, new DawMessageCodeInfo(0x42, false)},
			{DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43, false)},
			{DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44, false)},
			{DawControlMessage.ViewUser, new DawMessageCodeInfo(0x45, false)},
			{DawControlMessage.ShowEqStriptools, new DawMessageCodeInfo(0x4F, true)},
			{DawControlMessage.ShowAuxGroups, new DawMessageCodeInfo(0x29, false)},
			{DawControlMessage.ShowAuxBusses, new DawMessageCodeInfo(0x2D, false)},
			{DawControlMessage.ShowMixGroups, new DawMessageCodeInfo(0x2C, true)},
			{DawControlMessage.ShowMixBusses, new DawMessageCodeInfo(0x28, true)},
			{DawControlMessage.ShowDynStriptools, new DawMessageCodeInfo(0x54, true)},
			{DawControlMessage.ShowMicPreSection, new DawMessageCodeInfo(0x55, true)},
			{DawControlMessage.AmTrim, new DawMessageCodeInfo(0x4C, true)},
		};
	}
}
