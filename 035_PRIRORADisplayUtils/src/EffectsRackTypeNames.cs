/*
 * Converts EffectsRackType values into text for the user interface through two extension methods.
 * FullDisplayName switches over the rack types and returns a fixed label for each listed one,
 * falling back to the enum member name. MenuContextDisplayName returns a shorter label for types
 * that belong to a family, dropping the words the family members share, and hands every other type
 * to FullDisplayName. The two methods therefore form one chain with a single final fallback.
 * Neither method keeps state; each call is a plain lookup, and they can be called in any order.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// EffectsRackType and its extensions
    /// </summary>
    public static class EffectsRackTypeNames
    {
        /// <summary>
        /// Called as rackType.FullDisplayName(). The labels are not unique, because several types
        /// map to the same text. The result therefore cannot be turned back into a rack type and
        /// should not be used as a key. A member added to the enum without a case here shows its
        /// raw identifier rather than failing.
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.EffectsRackType effectsRackType)
        {
            // Every case returns at once, so the order of the cases does not affect the result.
            // Only the default branch handles values that have no case, including integers cast to
            // the enum that match no member.
            switch (effectsRackType)
            {
                case EffectsRackType.NoType:
                    return "None";
                case EffectsRackType.Blank:
                    return "Blank";
                // GraphicEQ is the 32-filter member of the same label family as MEQ8, MEQ16 and
                // MEQ24 further down. If the wording changes, change all four labels and their
                // short forms in MenuContextDisplayName together.
                case EffectsRackType.GraphicEQ:
                    return "32-Filter G-Flex EQ";
                // Reverb, ReverbGated, ReverbPlate and ReverbDegen have no short menu form, so
                // menus show these full labels. Only the ReverbHall group below is shortened
                // there.
                case EffectsRackType.Reverb:
                    return "LeVerb";
                case EffectsRackType.DeEsser:
                    return "De-Esser";
                case EffectsRackType.ParametricEQ:
                    return "10-Band P-EQ";
                case EffectsRackType.Parametric6EQ:
                    return "6-Band P-EQ";
                case EffectsRackType.BusComp:
                    return "Bus Comp";
                // SimpleDelay and ShortSimpleDelay are labelled as echo delays. ShortBasicDelay
                // and LongBasicDelay further down are labelled as simple delays, so member names
                // and labels do not line up. In MenuContextDisplayName both pairs collapse to
                // "Long" and "Short".
                case EffectsRackType.SimpleDelay:
                    return "Long Echo Delay";
                case EffectsRackType.ShortSimpleDelay:
                    return "Short Echo Delay";
                // The multi-tap labels lead with the tap count, 6, 4 and 2. The short menu form
                // keeps only that count and the word Tap.
                case EffectsRackType.MultiTapDelay:
                    return "6-Tap MT-Delay";
                case EffectsRackType.Multi4TapDelay:
                    return "4-Tap MT-Delay";
                case EffectsRackType.Multi2TapDelay:
                    return "2-Tap MT-Delay";
                // DynamicEQ has no digit in its member name but gets the four-band label.
                // DynamicEQ2 and DynamicEQ1 carry their band counts in the name.
                case EffectsRackType.DynamicEQ:
                    return "4-Band Dyn-EQ";
                case EffectsRackType.DynamicEQ2:
                    return "2-Band Dyn-EQ";
                case EffectsRackType.DynamicEQ1:
                    return "1-Band Dyn-EQ";
                // FuncGen and FuncGenPlus return identical text, so the label alone cannot tell
                // these two types apart.
                case EffectsRackType.FuncGen:
                    return "Function Generator";
                case EffectsRackType.ChorusVocal:
                    return "Vocal Chorus";
                case EffectsRackType.ChorusGuitar:
                    return "Guitar Chorus";
                case EffectsRackType.ChorusStereo:
                    return "Stereo Chorus";
                case EffectsRackType.ChorusBandSplit:
                    return "Band-Split Chorus";
                case EffectsRackType.DeNoiser:
                    return "De-Noiser";
                case EffectsRackType.PhaserClassic:
                    return "Classic Phaser";
                case EffectsRackType.FlangerClassic:
                    return "Classic Flanger";
                case EffectsRackType.FlangerEnvelope:
                    return "Envelope Flanger";
                case EffectsRackType.FlangerBandsplit:
                    return "Band-Split Flanger";
                case EffectsRackType.FlangerPanning:
                    return "Panning Flanger";
                case EffectsRackType.ListenMicComp:
                    return "Listen Mic Comp";
                case EffectsRackType.PitchShifter:
                    return "Pitch Shifter";
                case EffectsRackType.VHD:
                    return "VHD Saturator";
                case EffectsRackType.TransientShaper:
                    return "Transient Shaper";
                case EffectsRackType.RTA:
                    return "RTA Analyser";
                case EffectsRackType.FFTAnalyser:
                    return "Spectra-lyser";
                case EffectsRackType.ReverbGated:
                    return "Gated Verb";
                // ReverbHall gets the bare ER-Verb label, and the five room variants after it add
                // a room word in front. In the menu, ReverbHall becomes "All" rather than a room
                // word.
                case EffectsRackType.ReverbHall:
                    return "ER-Verb";
                case EffectsRackType.ReverbHallRecordingRoom:
                    return "RecRoom ER-Verb";
                case EffectsRackType.ReverbHallStadium:
                    return "Stadium ER-Verb";
                case EffectsRackType.ReverbHallCathedral:
                    return "Cathedral ER-Verb";
                case EffectsRackType.ReverbHallTight:
                    return "Tight ER-Verb";
                case EffectsRackType.ReverbHallAmbient:
                    return "Ambient ER-Verb";
                case EffectsRackType.ReverbPlate:
                    return "Plate Verb";
                case EffectsRackType.SPLMeter:
                    return "SPL Meter";
                // The AutoGain members are labelled with the width in their names: 4, 8, 12, 16
                // and 24.
                case EffectsRackType.AutoGain4:
                    return "4-Wide Automix";
                case EffectsRackType.AutoGain8:
                    return "8-Wide Automix";
                case EffectsRackType.AutoGain12:
                    return "12-Wide Automix";
                case EffectsRackType.AutoGain16:
                    return "16-Wide Automix";
                case EffectsRackType.AutoGain24:
                    return "24-Wide Automix";
                case EffectsRackType.DrawEQ:
                    return "Contour-EQ";
                case EffectsRackType.MultiBandComp:
                    return "Multi-Band Comp";
                case EffectsRackType.RackGate:
                    return "Gate";
                case EffectsRackType.ReverbDegen:
                    return "Degen Verb";
                // The two phase-scope types fall through to a single return, so both show the same
                // label.
                case EffectsRackType.JellyfishPhaseScope:
                case EffectsRackType.LissajousPhaseScope:
                    return "Phase-Scope";
                case EffectsRackType.AmpCab:
                    return "Amp Cabinet";
                case EffectsRackType.BassAmp:
                    return "Bass Amp";
                case EffectsRackType.TapeEcho:
                    return "Tape Echo";
                // MEQ8, MEQ16 and MEQ24 follow GraphicEQ's wording, with only the filter count
                // changing: 8, 16 and 24.
                case EffectsRackType.MEQ8:
                    return "8-Filter G-Flex EQ";
                case EffectsRackType.MEQ16:
                    return "16-Filter G-Flex EQ";
                case EffectsRackType.MEQ24:
                    return "24-Filter G-Flex EQ";
                case EffectsRackType.PingPongDelay:
                    return "Ping Pong Delay";
                case EffectsRackType.StereoMonitoring:
                    return "Stereo Monitoring";
                case EffectsRackType.MultiFormatMonitoring:
                    return "Multi Format Monitoring";
                case EffectsRackType.AutoBpm:
                    return "Auto BPM";
                case EffectsRackType.AllPass:
                    return "All Pass";
                // This is the same text as FuncGen above.
                case EffectsRackType.FuncGenPlus:
                    return "Function Generator";
                case EffectsRackType.BlitsGenerator:
                    return "5.1 Tone Generator";
                case EffectsRackType.StereoIdentGenerator:
                    return "Stereo Tone Generator";
                case EffectsRackType.UpMixer:
                    return "Up Mixer";
                case EffectsRackType.DownMixerMono:
                    return "1.0 DownMixer";
                case EffectsRackType.DownMixerStereo:
                    return "2.0 DownMixer";
                // These two labels read like the SimpleDelay pair's member names, while that pair
                // is labelled as echo delays.
                case EffectsRackType.ShortBasicDelay:
                    return "Short Simple Delay";
                case EffectsRackType.LongBasicDelay:
                    return "Long Simple Delay";
                case EffectsRackType.LoudnessMeter:
                    return "Loudness Meter";
                case EffectsRackType.TruePeakMeter:
                    return "True Peak Meter";
                case EffectsRackType.Summer:
                    return "Summing Module";
                case EffectsRackType.SubSynth:
                    return "SubmoniX";
                // The Ambisonics encoder and both decoders also have short menu forms.
                // AmbisonicsTranscoder has none, so menus show its full label.
                case EffectsRackType.AmbisonicsEncoder:
                    return "Ambisonics Encoder";
                case EffectsRackType.AmbisonicsDecoder:
                    return "Ambisonics Decoder";
                case EffectsRackType.AmbisonicsDecoder2:
                    return "Ambisonics Decoder v2";
                case EffectsRackType.AutoPan:
                    return "Auto Pan";
                case EffectsRackType.TransferFunctionAnalyser:
                    return "Transfer Function Analyser";
                case EffectsRackType.AmbisonicsTranscoder:
                    return "360 Transcoder";
                case EffectsRackType.SignalDetector:
                    return "Signal Detector";
                case EffectsRackType.BbcPpm:
                    return "BBC PPM";
                // 5.2 these are new with v5.2
                case EffectsRackType.BinauralRendererSmall:
                    return "Binaural 3D Encoder - S";
                case EffectsRackType.BinauralRendererMedium:
                    return "Binaural 3D Encoder - M";
                case EffectsRackType.BinauralRendererLarge:
                    return "Binaural 3D Encoder - L";
                case EffectsRackType.MatrixMixerSmall:
                    return "Matrix Mixer - S";
                case EffectsRackType.MatrixMixerLarge:
                    return "Matrix Mixer - L";
                case EffectsRackType.Blitzer:
                    return "Blitzer";
                case EffectsRackType.PrimarySourceExpander:
                    return "Sourcerer";
                case EffectsRackType.LtRtDownMixer:
                    return "Lt Rt DownMixer";
                case EffectsRackType.LtRtDecoder:
                    return "Lt Rt Decoder";
                // The fallback returns the C# identifier, so its spelling and casing follow the
                // enum declaration rather than the wording of the labels above.
                default:
                    return effectsRackType.ToString();
            }
        }

        /// <summary>
        /// Returns the part of a label that tells members of one family apart. For example,
        /// ParametricEQ gives "10-Band" here, against "10-Band P-EQ" from FullDisplayName. Types
        /// without a case here, such as Reverb or RackGate, show their full label.
        /// </summary>
        public static string MenuContextDisplayName(this PRIRORA.NetworkTypes.EffectsRackType effectsRackType)
        {
            // Short forms repeat across families: "Band-Split", "Short" and "Long" each appear
            // twice. A short form is only unambiguous next to the family it belongs to.
            switch (effectsRackType)
            {
                case EffectsRackType.GraphicEQ:
                    return "32-Filter";
                case EffectsRackType.BusComp:
                    return "Bus";
                case EffectsRackType.ParametricEQ:
                    return "10-Band";
                case EffectsRackType.Parametric6EQ:
                    return "6-Band";
                // SimpleDelay and LongBasicDelay both become "Long", and ShortSimpleDelay and
                // ShortBasicDelay both become "Short".
                case EffectsRackType.SimpleDelay:
                    return "Long";
                case EffectsRackType.ShortSimpleDelay:
                    return "Short";
                case EffectsRackType.MultiTapDelay:
                    return "6-Tap";
                case EffectsRackType.Multi4TapDelay:
                    return "4-Tap";
                case EffectsRackType.Multi2TapDelay:
                    return "2-Tap";
                case EffectsRackType.DynamicEQ:
                    return "4-Band";
                case EffectsRackType.DynamicEQ2:
                    return "2-Band";
                case EffectsRackType.DynamicEQ1:
                    return "1-Band";
                case EffectsRackType.ChorusVocal:
                    return "Vocal";
                case EffectsRackType.ChorusGuitar:
                    return "Guitar";
                case EffectsRackType.ChorusStereo:
                    return "Stereo";
                // The chorus and flanger band-split members share this short form.
                case EffectsRackType.ChorusBandSplit:
                    return "Band-Split";
                case EffectsRackType.FlangerClassic:
                    return "Classic";
                case EffectsRackType.FlangerEnvelope:
                    return "Envelope";
                case EffectsRackType.FlangerBandsplit:
                    return "Band-Split";
                case EffectsRackType.FlangerPanning:
                    return "Panning";
                case EffectsRackType.ListenMicComp:
                    return "Listen Mic";
                // ReverbHall becomes "All" instead of a shortened form of its own full label. The
                // room variants become their room word.
                case EffectsRackType.ReverbHall:
                    return "All";
                case EffectsRackType.ReverbHallRecordingRoom:
                    return "RecRoom";
                case EffectsRackType.ReverbHallStadium:
                    return "Stadium";
                case EffectsRackType.ReverbHallCathedral:
                    return "Cathedral";
                case EffectsRackType.ReverbHallTight:
                    return "Tight";
                case EffectsRackType.ReverbHallAmbient:
                    return "Ambient";
                case EffectsRackType.MultiBandComp:
                    return "Multi-Band";
                // AmpCab and BassAmp return the same text as FullDisplayName, so these two cases
                // give the same result the default branch would.
                case EffectsRackType.AmpCab:
                    return "Amp Cabinet";
                case EffectsRackType.BassAmp:
                    return "Bass Amp";
                case EffectsRackType.MEQ8:
                    return "8-Filter";
                case EffectsRackType.MEQ16:
                    return "16-Filter";
                case EffectsRackType.MEQ24:
                    return "24-Filter";
                // The 16- and 24-wide automix fall to the default and keep their full names.
                case EffectsRackType.AutoGain4:
                    return "4-Wide";
                case EffectsRackType.AutoGain8:
                    return "8-Wide";
                case EffectsRackType.AutoGain12:
                    return "12-Wide";
                // These are the same short forms as ShortSimpleDelay and SimpleDelay above.
                case EffectsRackType.ShortBasicDelay:
                    return "Short";
                case EffectsRackType.LongBasicDelay:
                    return "Long";
                case EffectsRackType.AmbisonicsEncoder:
                    return "Encoder";
                case EffectsRackType.AmbisonicsDecoder:
                    return "Decoder";
                case EffectsRackType.AmbisonicsDecoder2:
                    return "Decoder v2";
                // Because of this fallback, a member given only a full label still gets a readable
                // menu entry. An unknown value ends at its identifier.
                default:
                    return FullDisplayName(effectsRackType);
            }
        }
    }
}
