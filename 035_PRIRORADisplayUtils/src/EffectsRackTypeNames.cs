using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// EffectsRackType and its extensions
    /// </summary>
    public static class EffectsRackTypeNames
    {
        /// <summary>
        /// Maps each rack unit type to the full name shown on screens. Any value without a case
        /// here falls through to the enum member's own name, so a new type still displays, just
        /// unformatted.
        /// </summary>
        public static string FullDisplayName(this PRIRORA.NetworkTypes.EffectsRackType effectsRackType)
        {
            // Most unit families are named size or variant first and family last, such as "6-Tap
            // MT-Delay", so that the short menu name can drop the family part.
            switch (effectsRackType)
            {
                case EffectsRackType.None:
                    return "None";
                case EffectsRackType.Blank:
                    return "Blank";
                case EffectsRackType.GFlexEq32Filter:
                    return "32-Filter G-Flex EQ";
                case EffectsRackType.LeVerb:
                    return "LeVerb";
                case EffectsRackType.DeEsser:
                    return "De-Esser";
                case EffectsRackType.PEq10Band:
                    return "10-Band P-EQ";
                case EffectsRackType.PEq6Band:
                    return "6-Band P-EQ";
                case EffectsRackType.BusComp:
                    return "Bus Comp";
                case EffectsRackType.LongEcho:
                    return "Long Echo Delay";
                case EffectsRackType.ShortEcho:
                    return "Short Echo Delay";
                case EffectsRackType.MTDelay6Tap:
                    return "6-Tap MT-Delay";
                case EffectsRackType.MTDelay4Tap:
                    return "4-Tap MT-Delay";
                case EffectsRackType.MTDelay2Tap:
                    return "2-Tap MT-Delay";
                case EffectsRackType.DynEq4Band:
                    return "4-Band Dyn-EQ";
                case EffectsRackType.DynEq2Band:
                    return "2-Band Dyn-EQ";
                case EffectsRackType.DynEq1Band:
                    return "1-Band Dyn-EQ";
                // Fgen and FunctionGenerator are separate members that share one display name, so
                // a list showing both would show the same text twice.
                case EffectsRackType.Fgen:
                    return "Function Generator";
                case EffectsRackType.VocalChorus:
                    return "Vocal Chorus";
                case EffectsRackType.GuitarChorus:
                    return "Guitar Chorus";
                case EffectsRackType.StereoChorus:
                    return "Stereo Chorus";
                case EffectsRackType.BandSplitChorus:
                    return "Band-Split Chorus";
                case EffectsRackType.DeNoiser:
                    return "De-Noiser";
                case EffectsRackType.ClassicPhaser:
                    return "Classic Phaser";
                case EffectsRackType.ClassicFlanger:
                    return "Classic Flanger";
                case EffectsRackType.EnvelopeFlanger:
                    return "Envelope Flanger";
                case EffectsRackType.BandSplitFlanger:
                    return "Band-Split Flanger";
                case EffectsRackType.PanningFlanger:
                    return "Panning Flanger";
                case EffectsRackType.ListenMicComp:
                    return "Listen Mic Comp";
                case EffectsRackType.PitchShifter:
                    return "Pitch Shifter";
                case EffectsRackType.VhdSaturator:
                    return "VHD Saturator";
                case EffectsRackType.TransientShaper:
                    return "Transient Shaper";
                // The Analyser member is shown as "RTA Analyser" and not by its member name.
                // Anything that matches on display text must use the string here.
                case EffectsRackType.Analyser:
                    return "RTA Analyser";
                case EffectsRackType.Spectralyser:
                    return "Spectra-lyser";
                case EffectsRackType.GatedVerb:
                    return "Gated Verb";
                case EffectsRackType.ErVerb:
                    return "ER-Verb";
                case EffectsRackType.ErVerbRoom:
                    return "RecRoom ER-Verb";
                case EffectsRackType.ErVerbStadium:
                    return "Stadium ER-Verb";
                case EffectsRackType.ErVerbCathedral:
                    return "Cathedral ER-Verb";
                case EffectsRackType.ErVerbTight:
                    return "Tight ER-Verb";
                case EffectsRackType.ErVerbAmbience:
                    return "Ambient ER-Verb";
                case EffectsRackType.PlateVerb:
                    return "Plate Verb";
                case EffectsRackType.SplMeter:
                    return "SPL Meter";
                case EffectsRackType.AutomixWide4:
                    return "4-Wide Automix";
                case EffectsRackType.AutomixWide8:
                    return "8-Wide Automix";
                case EffectsRackType.AutomixWide12:
                    return "12-Wide Automix";
                case EffectsRackType.AutomixWide16:
                    return "16-Wide Automix";
                case EffectsRackType.AutomixWide24:
                    return "24-Wide Automix";
                case EffectsRackType.ContourEq:
                    return "Contour-EQ";
                case EffectsRackType.MultiBandCompressor:
                    return "Multi-Band Comp";
                case EffectsRackType.Gate:
                    return "Gate";
                case EffectsRackType.DegenVerb:
                    return "Degen Verb";
                // The mono phase scope is given the same name as the stereo one, so the two cannot
                // be told apart by name alone.
                case EffectsRackType.PhaseScope:
                case EffectsRackType.MonophonicPhaseScope:
                    return "Phase-Scope";
                case EffectsRackType.AmpCabinet:
                    return "Amp Cabinet";
                case EffectsRackType.BassAmplifier:
                    return "Bass Amp";
                case EffectsRackType.TapeEcho:
                    return "Tape Echo";
                case EffectsRackType.GFlexEq8Filter:
                    return "8-Filter G-Flex EQ";
                case EffectsRackType.GFlexEq16Filter:
                    return "16-Filter G-Flex EQ";
                case EffectsRackType.GFlexEq24Filter:
                    return "24-Filter G-Flex EQ";
                case EffectsRackType.PingPongDelay:
                    return "Ping Pong Delay";
                case EffectsRackType.StereoMonitoring:
                    return "Stereo Monitoring";
                case EffectsRackType.MultiFormatMonitoring:
                    return "Multi Format Monitoring";
                case EffectsRackType.AutoBPM:
                    return "Auto BPM";
                case EffectsRackType.AllPass:
                    return "All Pass";
                case EffectsRackType.FunctionGenerator:
                    return "Function Generator";
                case EffectsRackType.SixOneToneGenerator:
                    return "5.1 Tone Generator";
                case EffectsRackType.StereoToneGenerator:
                    return "Stereo Tone Generator";
                case EffectsRackType.UpMixer:
                    return "Up Mixer";
                case EffectsRackType.DownMixerOnePoint0:
                    return "1.0 DownMixer";
                case EffectsRackType.DownMixerTwoPoint0:
                    return "2.0 DownMixer";
                case EffectsRackType.ShortSimpleDelay:
                    return "Short Simple Delay";
                case EffectsRackType.LongSimpleDelay:
                    return "Long Simple Delay";
                case EffectsRackType.LoudnessMeter:
                    return "Loudness Meter";
                case EffectsRackType.TruePeakMeter:
                    return "True Peak Meter";
                case EffectsRackType.SummingModule:
                    return "Summing Module";
                case EffectsRackType.SubmoniX:
                    return "SubmoniX";
                case EffectsRackType.AmbisonicsEncoder:
                    return "Ambisonics Encoder";
                case EffectsRackType.AmbisonicsDecoder:
                    return "Ambisonics Decoder";
                case EffectsRackType.AmbisonicsDecoderV2:
                    return "Ambisonics Decoder v2";
                case EffectsRackType.AutoPan:
                    return "Auto Pan";
                case EffectsRackType.TransferFunctionAnalyser:
                    return "Transfer Function Analyser";
                case EffectsRackType.ThreeSixtyTranscoder:
                    return "360 Transcoder";
                case EffectsRackType.SignalDetector:
                    return "Signal Detector";
                case EffectsRackType.BbcPpMeter:
                    return "BBC PPM";
                // 5.2 these are new with v5.2
                case EffectsRackType.Binaural3DMixEncoderLite:
                    return "Binaural 3D Encoder - S";
                case EffectsRackType.Binaural3DMixEncoderPro:
                    return "Binaural 3D Encoder - M";
                case EffectsRackType.Binaural3DMixEncoderMax:
                    return "Binaural 3D Encoder - L";
                case EffectsRackType.MatrixMixerLite:
                    return "Matrix Mixer - S";
                case EffectsRackType.MatrixMixerMax:
                    return "Matrix Mixer - L";
                case EffectsRackType.Blitzer:
                    return "Blitzer";
                case EffectsRackType.Sourcerer:
                    return "Sourcerer";
                case EffectsRackType.LtRtDownMixer:
                    return "Lt Rt DownMixer";
                case EffectsRackType.LtRtDecoder:
                    return "Lt Rt Decoder";
                // This default also catches values that are not named members of the enum, and for
                // those ToString gives the bare number.
                default:
                    return effectsRackType.ToString();
            }
        }

        /// <summary>
        /// Gives the short name used inside a menu whose heading already names the family. For
        /// example, "6-Tap" sits under an MT-Delay heading and "Stadium" under an ER-Verb heading.
        /// </summary>
        public static string MenuContextDisplayName(this PRIRORA.NetworkTypes.EffectsRackType effectsRackType)
        {
            // The short names are only unique within one family. "Short", "Long" and "Band-Split"
            // each appear in more than one family, so they must never be used as lookup keys.
            switch (effectsRackType)
            {
                case EffectsRackType.GFlexEq32Filter:
                    return "32-Filter";
                case EffectsRackType.BusComp:
                    return "Bus";
                case EffectsRackType.PEq10Band:
                    return "10-Band";
                case EffectsRackType.PEq6Band:
                    return "6-Band";
                case EffectsRackType.LongEcho:
                    return "Long";
                case EffectsRackType.ShortEcho:
                    return "Short";
                case EffectsRackType.MTDelay6Tap:
                    return "6-Tap";
                case EffectsRackType.MTDelay4Tap:
                    return "4-Tap";
                case EffectsRackType.MTDelay2Tap:
                    return "2-Tap";
                case EffectsRackType.DynEq4Band:
                    return "4-Band";
                case EffectsRackType.DynEq2Band:
                    return "2-Band";
                case EffectsRackType.DynEq1Band:
                    return "1-Band";
                case EffectsRackType.VocalChorus:
                    return "Vocal";
                case EffectsRackType.GuitarChorus:
                    return "Guitar";
                case EffectsRackType.StereoChorus:
                    return "Stereo";
                case EffectsRackType.BandSplitChorus:
                    return "Band-Split";
                case EffectsRackType.ClassicFlanger:
                    return "Classic";
                case EffectsRackType.EnvelopeFlanger:
                    return "Envelope";
                case EffectsRackType.BandSplitFlanger:
                    return "Band-Split";
                case EffectsRackType.PanningFlanger:
                    return "Panning";
                case EffectsRackType.ListenMicComp:
                    return "Listen Mic";
                // The plain ER-Verb is the family entry that covers every variant, so its short
                // name is "All".
                case EffectsRackType.ErVerb:
                    return "All";
                case EffectsRackType.ErVerbRoom:
                    return "RecRoom";
                case EffectsRackType.ErVerbStadium:
                    return "Stadium";
                case EffectsRackType.ErVerbCathedral:
                    return "Cathedral";
                case EffectsRackType.ErVerbTight:
                    return "Tight";
                case EffectsRackType.ErVerbAmbience:
                    return "Ambient";
                case EffectsRackType.MultiBandCompressor:
                    return "Multi-Band";
                case EffectsRackType.AmpCabinet:
                    return "Amp Cabinet";
                case EffectsRackType.BassAmplifier:
                    return "Bass Amp";
                case EffectsRackType.GFlexEq8Filter:
                    return "8-Filter";
                case EffectsRackType.GFlexEq16Filter:
                    return "16-Filter";
                case EffectsRackType.GFlexEq24Filter:
                    return "24-Filter";
                // Only the 4-, 8- and 12-wide automix share the name "Automix". The 16- and
                // 24-wide ones fall to the default and keep their full names.
                case EffectsRackType.AutomixWide4:
                case EffectsRackType.AutomixWide8:
                case EffectsRackType.AutomixWide12:
                    return "Automix";
                case EffectsRackType.ShortSimpleDelay:
                    return "Short";
                case EffectsRackType.LongSimpleDelay:
                    return "Long";
                case EffectsRackType.AmbisonicsEncoder:
                    return "Encoder";
                case EffectsRackType.AmbisonicsDecoder:
                    return "Decoder";
                case EffectsRackType.AmbisonicsDecoderV2:
                    return "Decoder v2";
                // Any type without a short form, including single-member families, gets its full
                // name here, so this method never returns less text than is needed to identify the
                // unit.
                default:
                    return FullDisplayName(effectsRackType);
            }
        }
    }
}
