/*
 * Gives each effects rack type a file extension and builds the names used for its control group.
 * The extension table serves both directions: GetFileExt reads it forwards, and
 * MakeReverseLookupDictionary turns it into a lookup from extension back to type. A type missing
 * from the table logs a warning and gets an empty extension.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes
{
    public static class EffectsRackTypeEx
    {
        /// <summary>
        /// The trace source is named after this class, and GetFileExt writes its unknown-type
        /// warnings here.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(EffectsRackTypeEx));

        /// <summary>
        /// Every rack type that should have an extension needs an entry here. A missing type makes
        /// GetFileExt warn and return "", and the reverse lookup cannot find it. Each key may
        /// appear only once, because a repeated key in a collection initializer makes Add throw
        /// when the class is first used. Each non-empty value starts with a dot, ready to append to
        /// a base name; for example, a base name plus GraphicEQ's entry ends in ".grapheq".
        /// Extensions must also stay distinct, because a map from extension to type cannot hold two
        /// types for one string.
        /// </summary>
        private static readonly Dictionary<EffectsRackType, string> s_suffixByKey = new Dictionary<EffectsRackType, string>()
        {
            { EffectsRackType.NoType                    , "" }
            , { EffectsRackType.GraphicEQ               , ".grapheq" }
            , { EffectsRackType.Reverb                  , ".leverb" }
            , { EffectsRackType.DeEsser                 , ".desser" }
            , { EffectsRackType.ParametricEQ            , ".parameq" }
            , { EffectsRackType.Parametric6EQ           , ".param6eq" }
            , { EffectsRackType.BusComp                 , ".buscomp" }
            , { EffectsRackType.SimpleDelay             , ".simdelay" }
            , { EffectsRackType.ShortSimpleDelay        , ".shsimdelay" }
            , { EffectsRackType.MultiTapDelay           , ".mtdelay" }
            , { EffectsRackType.Multi4TapDelay          , ".m4tdelay" }
            , { EffectsRackType.Multi2TapDelay          , ".m2tdelay" }
            , { EffectsRackType.DynamicEQ               , ".dyneq" }
            , { EffectsRackType.DynamicEQ2              , ".dyneq2" }
            , { EffectsRackType.DynamicEQ1              , ".dyneq1" }
            , { EffectsRackType.FuncGen                 , ".funcgen" }
            , { EffectsRackType.ChorusVocal             , ".vchorus" }
            , { EffectsRackType.ChorusGuitar            , ".gchorus" }
            , { EffectsRackType.ChorusStereo            , ".stchorus" }
            , { EffectsRackType.ChorusBandSplit         , ".bspchorus" }
            , { EffectsRackType.DeNoiser                , ".denoise" }
            , { EffectsRackType.PhaserClassic           , ".clphaser" }
            , { EffectsRackType.FlangerClassic          , ".claflang" }
            , { EffectsRackType.FlangerEnvelope         , ".envflang" }
            , { EffectsRackType.FlangerBandsplit        , ".bspflang" }
            , { EffectsRackType.FlangerPanning          , ".panflang" }            
            , { EffectsRackType.ListenMicComp           , ".lmcompr" }
            , { EffectsRackType.PitchShifter            , ".pitshift" }
            , { EffectsRackType.VHD                     , ".vhdsat" }
            , { EffectsRackType.TransientShaper         , ".trshaper" }
            , { EffectsRackType.Enhancer                , ".enhancr" }
            , { EffectsRackType.RTA                     , ".rtanalzr" }
            , { EffectsRackType.FFTAnalyser             , ".fftanlzr" }
            , { EffectsRackType.ReverbGated             , ".gateverb" }
            , { EffectsRackType.ReverbHall              , ".hallverb" }
            , { EffectsRackType.ReverbHallRecordingRoom , ".rrverb" }
            , { EffectsRackType.ReverbHallStadium       , ".stverb" }
            , { EffectsRackType.ReverbHallCathedral     , ".caverb" }
            , { EffectsRackType.ReverbHallTight         , ".tiverb" }
            , { EffectsRackType.ReverbHallAmbient       , ".amverb" }
            , { EffectsRackType.ReverbPlate             , ".platverb" }
            , { EffectsRackType.SPLMeter                , ".splmeter" }
            , { EffectsRackType.AutoGain4               , ".automix4" }
            , { EffectsRackType.AutoGain8               , ".automix8" }
            , { EffectsRackType.AutoGain12              , ".automix12" }
            , { EffectsRackType.AutoGain16              , ".automix16" }
            , { EffectsRackType.AutoGain24              , ".automix24" }
            , { EffectsRackType.DrawEQ                  , ".grapheq2" }
            , { EffectsRackType.MultiBandComp           , ".mbandeq" }
            , { EffectsRackType.RackGate                , ".gate" }
            , { EffectsRackType.ReverbDegen             , ".dgverb" }
            , { EffectsRackType.LissajousPhaseScope      , ".lphscope" }
            , { EffectsRackType.JellyfishPhaseScope     , ".jphscope" }
            , { EffectsRackType.AmpCab                  , ".ampcab" }
            , { EffectsRackType.BassAmp                 , ".bassamp" }
            , { EffectsRackType.TapeEcho                , ".techo" }
            , { EffectsRackType.MEQ8                    , ".meq8" }
            , { EffectsRackType.MEQ16                   , ".meq16" }
            , { EffectsRackType.MEQ24                   , ".meq24" }
            , { EffectsRackType.PingPongDelay           , ".pngdly" }
            , { EffectsRackType.StereoMonitoring        , ".smon" }
            , { EffectsRackType.MultiFormatMonitoring   , ".mfmon" }
            , { EffectsRackType.Blank                   , ".blank" }
            , { EffectsRackType.AutoBpm                 , ".abpm" }
            , { EffectsRackType.AllPass                 , ".allpass" }
            , { EffectsRackType.FuncGenPlus             , ".funcgenpl" }
            , { EffectsRackType.BlitsGenerator          , ".blits" }
            , { EffectsRackType.StereoIdentGenerator    , ".stig" }
            , { EffectsRackType.UpMixer                 , ".umix" }
            , { EffectsRackType.DownMixerMono           , ".dmxmo" }
            , { EffectsRackType.DownMixerStereo         , ".dmxst" }
            , { EffectsRackType.ShortBasicDelay         , ".shbdly" }
            , { EffectsRackType.LongBasicDelay          , ".lobdly" }
            , { EffectsRackType.LoudnessMeter           , ".lmtr" }
            , { EffectsRackType.TruePeakMeter           , ".tpm" }
            , { EffectsRackType.Summer                  , ".summer" }
            , { EffectsRackType.SubSynth                , ".sub" }
            , { EffectsRackType.AmbisonicsEncoder       , ".ambienc" }
            , { EffectsRackType.AmbisonicsDecoder       , ".ambidec" }
            , { EffectsRackType.AmbisonicsDecoder2      , ".ambidec2" }
            , { EffectsRackType.AutoPan                 , ".apan" }
            , { EffectsRackType.TransferFunctionAnalyser        , ".tfa" }
            , { EffectsRackType.AmbisonicsTranscoder    , ".ambitrans" }
            , { EffectsRackType.SignalDetector          , ".sigdet" }
            , { EffectsRackType.BbcPpm                  , ".bbcppm" }
            , { EffectsRackType.BinauralRendererSmall   , ".binrens" }
            , { EffectsRackType.BinauralRendererMedium  , ".binrenm" }
            , { EffectsRackType.BinauralRendererLarge   , ".binrenl" }
            , { EffectsRackType.MatrixMixerSmall        , ".mtxs" }
            , { EffectsRackType.MatrixMixerLarge        , ".mtxl" }
            , { EffectsRackType.Blitzer                 , ".bltz" }
            , { EffectsRackType.PrimarySourceExpander   , ".pse" }
            , { EffectsRackType.LtRtDownMixer           , ".ltrt" }
            , { EffectsRackType.LtRtDecoder             , ".ltrtdec" }
        };


        /// <summary>
        /// Looks the extension up by enum value in the table rather than building it from the enum
        /// name.
        /// </summary>
        public static string GetFileExt( this EffectsRackType fxRackType )
        {
            // Found types, NoType included, return the extension stored for them.
            if ( s_suffixByKey.TryGetValue( fxRackType, out string fileExt ) )
            {
                return fileExt;
            }
            else
            {
                // The warning is the only sign of an unknown type. The value returned is the same
                // as NoType's, so callers cannot tell the two apart from the result alone.
                s_trace.TraceEvent( TraceEventType.Warning, 0,
                                   "{0}.GetFileExt(): Warning, unknown {1} {2}",
                                   nameof(EffectsRackTypeEx), nameof(EffectsRackType), fxRackType );
                return "";
            }
        }

        /// <summary>
        /// The reverse of the extension table, mapping each extension string back to its rack type.
        /// </summary>
        public static Dictionary<string, EffectsRackType> MakeReverseLookupDictionary()
        {
            return s_suffixByKey.MakeReverseLookup();
        }

        /// <summary>
        /// The group name plus a dot, so Reverb gives "FxReverb.". Building it from the group name
        /// keeps the prefix and the group name in step.
        /// </summary>
        public static string GetEffectsRackTypeControlNamePrefix( this EffectsRackType type )
        {
            return type.GetEffectsRackTypeControlGroupName() + ".";
        }

        public static string GetEffectsRackTypeControlGroupName( this EffectsRackType type )
        {
            // Uses the enum member's name, so renaming a member changes its group name and every
            // prefix built from it. A value with no named member gives "Fx" followed by its
            // number.
            return "Fx" + type;
        }
    }
}
