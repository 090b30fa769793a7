/*
 * Builds a McuMidiCodeDictionary from a Studio One table of message codes and flags given to the
 * base constructor.
 */
using System.Collections.Generic;

namespace PRIRORA.DawControl
{
	public class StudioOneMidiCodeDictionaryAdditions : McuMidiCodeDictionary
	{
		public StudioOneMidiCodeDictionaryAdditions()
			: base(s_messageToMidiNoteOn)
		{
		}

		/// <summary>
		/// AssignEQ, AssignInst and TcScrub get int.MaxValue with a null flag rather than a real
		/// note code. The other entries each carry a distinct hex code.
		/// </summary>
		private static readonly Dictionary<DawControlMessage, DawMessageCodeInfo> s_messageToMidiNoteOn =
			new Dictionary<DawControlMessage, DawMessageCodeInfo> {
				{DawControlMessage.AssignEQ, new DawMessageCodeInfo(int.MaxValue, null)},
				{DawControlMessage.AssignInsertBypass, new DawMessageCodeInfo(0x2C, true)},
				{DawControlMessage.AssignInst, new DawMessageCodeInfo(int.MaxValue, null)},
				{DawControlMessage.ViewAudioTracks, new DawMessageCodeInfo(0x40, false)},
				{DawControlMessage.ViewAudioInst, new DawMessageCodeInfo(0x41, false)},
				{DawControlMessage.ViewFxChannels, new DawMessageCodeInfo(0x42, false)},
				{DawControlMessage.ViewBusses, new DawMessageCodeInfo(0x43, false)},
				{DawControlMessage.ViewOutputs, new DawMessageCodeInfo(0x44, false)},
				{DawControlMessage.ViewRemoteBanks, new DawMessageCodeInfo(0x45, false)},
				{DawControlMessage.AutoPunch, new DawMessageCodeInfo(0x57, true)},
				{DawControlMessage.SoloClear, new DawMessageCodeInfo(0x5A, true)},
				{DawControlMessage.TcScrub, new DawMessageCodeInfo(int.MaxValue, null)},
			};
	}
}
