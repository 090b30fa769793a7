/*
 * Builds, once at construction, two-way maps between MCU note-on codes and (message, index) pairs.
 * An optional additional dictionary overrides the default one message by message. Per-channel
 * messages take eight consecutive codes starting at their base code, while other messages take one
 * code at index 0. The reverse map is derived from the forward map, and a tally flag is stored per
 * message type.
 */
namespace PRIRORA.DawControl
{
    using System.Collections.Generic;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Translates between MIDI message code values and internal message type and parameter list
    /// for incoming Note On messages over MIDI.
    /// </summary>
    public class McuNoteOnMidiCodeLookup
    {
        /// <summary>
        /// Channel count for messages that span consecutive codes: channel n uses base code + n, so
        /// with base code c, Solo on channel 3 is c + 3.
        /// </summary>
        private static readonly Dictionary<DawControlMessage, int> s_perChanControlMessages = new Dictionary<DawControlMessage, int>()
        {
            { DawControlMessage.RecReady, 8 },
            { DawControlMessage.Solo, 8 },
            { DawControlMessage.Cut, 8 },
            { DawControlMessage.Select, 8 },
            { DawControlMessage.ChVSel, 8 },
            { DawControlMessage.Touched, 8 },
            { DawControlMessage.McuUnknown1, 8 }
        };

        private readonly McuMidiCodeDictionary m_defaultDictionary;
        private readonly McuMidiCodeDictionary m_additionalDictionary;

        private readonly Dictionary<int, ControlMessageAndIndex> m_noteOnValuesToControlMessageParams = new Dictionary<int, ControlMessageAndIndex>();

        /// <summary>
        /// Not readonly because the constructor replaces it with the reverse of the forward map.
        /// </summary>
        private Dictionary<ControlMessageAndIndex, int> m_controlMessageParamsToNoteOnValues = new Dictionary<ControlMessageAndIndex, int>();

        /// <summary>
        /// Keyed by message type only, so all channels of a per-channel message share one flag.
        /// </summary>
        private readonly Dictionary<DawControlMessage, bool?> m_controlMessageToTallyExpected = new Dictionary<DawControlMessage, bool?>();

        public McuNoteOnMidiCodeLookup(McuMidiCodeDictionary defaultMidiCodeDictionary, McuMidiCodeDictionary additionalMidiCodeDictionary = null)
        {
            m_defaultDictionary = defaultMidiCodeDictionary;
            m_additionalDictionary = additionalMidiCodeDictionary;

            this.CreateMidiCodeToControlMessageDictionary();
            // Must run after the forward map is filled, because the reverse map is derived from
            // it.
            this.CreateControlMessageToMidiCodeDictionary();
        }

        public ControlMessageAndIndex GetControlMessageForNoteOnValue(int noteOnValue)
        {
            if (m_noteOnValuesToControlMessageParams.TryGetValue(noteOnValue, out ControlMessageAndIndex ret))
            {
                return ret;
            }
            else
            {
                return null;
            }
        }

        public int GetMidiNoteOnValueFromControlMessageAndChannel(DawControlMessage message, int channel, out bool? tallyExpected)
        {
            var searchKey = new ControlMessageAndIndex(message, channel);
            if (m_controlMessageParamsToNoteOnValues.TryGetValue(searchKey, out int ret))
            {
                // Every mapped message has an entry from AddHandlerParamsToLookup, so the flag
                // found here is the one stored for that message type.
                m_controlMessageToTallyExpected.TryGetValue(message, out tallyExpected);
                return ret;
            }
            else
            {
                tallyExpected = null;
                // int.MaxValue is the "not mapped" sentinel, returned for unknown messages, for
                // channels outside 0 to 7 on per-channel messages, and for any nonzero channel on
                // single-code messages.
                return int.MaxValue;
            }
        }

        private void CreateMidiCodeToControlMessageDictionary()
        {
            // Distinct: a value named twice (an alias) is still one message.
            foreach (DawControlMessage message in System.Linq.Enumerable.Distinct(System.Enum.GetValues<DawControlMessage>()))
            {
                int codeOfMessage = this.GetMidiCodeForDawControlMessage(message, out bool? tallyExpected);

                // Messages with no code in either dictionary are left out of both maps.
                if (codeOfMessage != int.MaxValue)
                {
                    if (s_perChanControlMessages.ContainsKey(message))
                    {
                        // add entries for each channel
                        for (int channel = 0; channel < s_perChanControlMessages[message]; ++channel)
                        {
                            this.AddHandlerParamsToLookup(codeOfMessage + channel, new ControlMessageAndIndex(message, channel), tallyExpected);
                        }
                    }
                    else
                    {
                        this.AddHandlerParamsToLookup(codeOfMessage, new ControlMessageAndIndex(message, 0), tallyExpected);
                    }
                }
            }
        }

        private int GetMidiCodeForDawControlMessage(DawControlMessage message, out bool? tallyExpected)
        {
            int ret;
            // The additional dictionary is consulted first and may be null; the default dictionary
            // is used only when it has no entry for the message.
            DawMessageCodeInfo codeInfo = m_additionalDictionary?.McuMidiNoteOnCode(message);
            if (codeInfo == null)
            {
                codeInfo = m_defaultDictionary.McuMidiNoteOnCode(message);
            }

            if (codeInfo != null)
            {
                ret = codeInfo.MessageCode;
                tallyExpected = codeInfo.TallyExpected;
            }
            else
            {
                ret = int.MaxValue;
                tallyExpected = null;
            }

            return ret;
        }

        private void AddHandlerParamsToLookup(int noteOnCode, ControlMessageAndIndex info, bool? tallyExpected)
        {
            // Two messages sharing a code, or a per-channel range running into another message's
            // code, throws at construction instead of silently overwriting an entry.
            if (m_noteOnValuesToControlMessageParams.ContainsKey(noteOnCode))
            {
                throw new System.InvalidOperationException("Cannot have duplicate entries in handler param lookup.");
            }

            m_noteOnValuesToControlMessageParams[noteOnCode] = info;
            m_controlMessageToTallyExpected[info.MessageType] = tallyExpected;
        }

        private void CreateControlMessageToMidiCodeDictionary()
        {
            m_controlMessageParamsToNoteOnValues = DictionaryHelperFunctions.MakeReverseLookup(m_noteOnValuesToControlMessageParams, true);
        }
    }
}
