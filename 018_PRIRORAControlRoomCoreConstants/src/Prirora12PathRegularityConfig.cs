/*
 * Answers capability questions for PRIRORA12 audio engine paths through extension methods on
 * AssignerRegularity, each of which is a single Contains check against a private HashSet. The sets
 * are fixed when the type initialises. Several sets share the same members: solo and cut; bus
 * routing, direct routing and sends post; and balance panner and stereo linking. Changing one
 * capability therefore means editing its own set, not a shared one. The two public fields are the
 * very same instances as the private scribble-strip and meter sets, so those fields and their Has
 * methods always agree.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Constants
{
    /// <summary>
    /// Maps each PRIRORA12 audio engine path regularity to the controls it supports. A regularity
    /// that appears in no set reports false for every capability.
    /// </summary>
    public static class Prirora12PathRegularityConfig
    {
        /// <summary>
        /// The solo and cut sets both hold only Input1 and Input2.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithSolo = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
        };

        private static readonly HashSet<AssignerRegularity> s_regularitiesWithCut = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
        };

        /// <summary>
        /// Only the two virtual talkback inputs are in this set, and neither real input is.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithTalkback = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
        };

        /// <summary>
        /// Lists every path except the DSP USB loopback capture, which therefore cannot pan.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithPanning = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        /// <summary>
        /// Holds the three engine outputs, all of which are also in the panning set, so
        /// UsesBalancePanner being true implies HasPanning is true.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesUsingBalancePanner = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        /// <summary>
        /// Same three outputs as the balance-panner set.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithStereoLinking = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        /// <summary>
        /// The input side (two inputs and two talkbacks); the direct-routing and sends-post sets
        /// have exactly the same four members.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithBusRouting = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
        };

        private static readonly HashSet<AssignerRegularity> s_regularitiesWithDirectRouting = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
        };

        /// <summary>
        /// Only the two real inputs, so the talkbacks are excluded.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithInputSwitches = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
        };

        private static readonly HashSet<AssignerRegularity> s_regularitiesWithSendsPost = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
        };

        /// <summary>
        /// Inputs, talkbacks and both aux outputs; the main output is left out.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithFollow = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
        };

        /// <summary>
        /// Only the two aux outputs.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithAfl = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
        };

        /// <summary>
        /// The two real inputs plus the main output; the aux outputs and talkbacks are excluded.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithMono = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        /// <summary>
        /// The source-valid, path-name and meter sets each hold all eight paths, loopback capture
        /// included.
        /// </summary>
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithSourceValid = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
            AssignerRegularity.Prirora12AudioEngineDspUsbLoopbackCapture,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        private static readonly HashSet<AssignerRegularity> s_regularitiesWithPathName = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
            AssignerRegularity.Prirora12AudioEngineDspUsbLoopbackCapture,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        // Scribble strip.
        private static readonly HashSet<AssignerRegularity> s_regularitiesWithScribbleStrip = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
            AssignerRegularity.Prirora12AudioEngineDspUsbLoopbackCapture,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
        };

        private static readonly HashSet<AssignerRegularity> s_regularitiesWithMeter = new HashSet<AssignerRegularity> {
            AssignerRegularity.Prirora12AudioEngineInputInput1,
            AssignerRegularity.Prirora12AudioEngineInputInput2,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackOne,
            AssignerRegularity.Prirora12AudioEngineInputVirtualTalkbackTwo,
            AssignerRegularity.Prirora12AudioEngineDspUsbLoopbackCapture,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxX,
            AssignerRegularity.Prirora12AudioEngineEngineOutputAuxY,
            AssignerRegularity.Prirora12AudioEngineEngineOutputMain,
        };

        /// <summary>
        /// The scribble-strip set omits only the main output among the eight paths. This field
        /// refers to the same set HasScribbleStrip reads, so any change made through it also
        /// changes that method's answers.
        /// </summary>
        public static readonly HashSet<AssignerRegularity> RegularitiesWithScribbleStrip = s_regularitiesWithScribbleStrip;

        /// <summary>
        /// Refers to the same set HasMeter reads.
        /// </summary>
        public static readonly HashSet<AssignerRegularity> RegularitiesWithMeter = s_regularitiesWithMeter;

        /// <summary>
        /// A regularity missing from the set, including one that is not a PRIRORA12 path at all,
        /// returns false, not an error.
        /// </summary>
        public static bool HasSolo(this AssignerRegularity regularity)
            => s_regularitiesWithSolo.Contains(regularity);

        public static bool HasCut(this AssignerRegularity regularity)
            => s_regularitiesWithCut.Contains(regularity);

        public static bool HasTalkback(this AssignerRegularity regularity)
            => s_regularitiesWithTalkback.Contains(regularity);

        public static bool HasPanning(this AssignerRegularity regularity)
            => s_regularitiesWithPanning.Contains(regularity);

        /// <summary>
        /// Only meaningful where HasPanning is true, because every member of this set is also a
        /// panning path.
        /// </summary>
        public static bool UsesBalancePanner(this AssignerRegularity regularity)
            => s_regularitiesUsingBalancePanner.Contains(regularity);

        public static bool HasStereoLinking(this AssignerRegularity regularity)
            => s_regularitiesWithStereoLinking.Contains(regularity);

        public static bool HasBusRouting(this AssignerRegularity regularity)
            => s_regularitiesWithBusRouting.Contains(regularity);

        public static bool HasDirectRouting(this AssignerRegularity regularity)
            => s_regularitiesWithDirectRouting.Contains(regularity);

        public static bool HasInputSwitches(this AssignerRegularity regularity)
            => s_regularitiesWithInputSwitches.Contains(regularity);

        public static bool HasSendsPost(this AssignerRegularity regularity)
            => s_regularitiesWithSendsPost.Contains(regularity);

        public static bool HasFollow(this AssignerRegularity regularity)
            => s_regularitiesWithFollow.Contains(regularity);

        /// <summary>
        /// True only for Aux X and Aux Y.
        /// </summary>
        public static bool HasAfl(this AssignerRegularity regularity)
            => s_regularitiesWithAfl.Contains(regularity);

        public static bool HasMono(this AssignerRegularity regularity)
            => s_regularitiesWithMono.Contains(regularity);

        public static bool HasSourceValid(this AssignerRegularity regularity)
            => s_regularitiesWithSourceValid.Contains(regularity);

        public static bool HasPathName(this AssignerRegularity regularity)
            => s_regularitiesWithPathName.Contains(regularity);

        public static bool HasScribbleStrip(this AssignerRegularity regularity)
            => s_regularitiesWithScribbleStrip.Contains(regularity);

        public static bool HasMeter(this AssignerRegularity regularity)
            => s_regularitiesWithMeter.Contains(regularity);

        /// <summary>
        /// Because % binds tighter than ==, this compares (Min % 2 == 0) with (regular % 2 == 0),
        /// so it is true when the regular has the same parity as the regularity's minimum. Example:
        /// Min 1 with regular 3 gives false == false, which is true; with regular 4 it gives false
        /// == true, which is false.
        /// </summary>
        public static bool IsRegularFirstInPair(this AssignerRegularity regularity, int regular)
            => AssignerRegularityHelper.Min(regularity) % 2 == 0 == (regular % 2 == 0);
    }
}
