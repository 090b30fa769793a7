/*
 * Builds the wrapper functions for one port's centre section, each named by a FunctionId string
 * together with the regularity and regular passed in. CreateWrapperFunctions runs three builders.
 * The first turns switch pairs into scroll functions. The second passes soft keys straight through
 * to channel and monitor functions. The third sets up transport wrappers that chain selectors:
 * NavModeEncoder picks by the port's DAW protocol, HuiNavModeEncoder picks by the TcShuttle LED,
 * and HuiNavModeEncoder.ScrubOrTimeline picks by the TcScrub LED. So which jog function finally
 * receives input depends on all three states at once.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DawControlAssigner;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        /// <summary>
        /// All three builders get the same regularity and regular, so ids built in one, such as
        /// "EncoderTimelineScroll", can be named as targets in another.
        /// </summary>
        private void CreateWrapperFunctions (AssignerRegularity regularity, int regular)
        {
            BuildEncoderScrollFunctions (regularity, regular);
            BuildSoftKeyWrapperFunctions (regularity, regular);
            CreateTransportWrapperFunctions (regularity, regular);
        }

        private void BuildSoftKeyWrapperFunctions (AssignerRegularity regularity, int portRegular)
        {
            // a strip soft key to update the currently selected monitor channel strip soft key
            new StraightThroughFunction (new FunctionId ($"DefaultVSelect", regularity, portRegular),
                new FunctionId ($"DefaultVSelect", AssignerRegularity.CurrentMonitorChanFunction, LayerToVirtualMidiPortMapper.GetDawForVirtualMidiPort (portRegular)),
                null, null, true);

            // Forwards to the "RecReady" switch that ChannelsDawFunctionBlock builds under
            // CurrentDawFirstChannelType, at the first-channel regular the mapper returns for this
            // port.
            new StraightThroughFunction (new FunctionId ($"RecReadyChannel1", regularity, portRegular),
                new FunctionId ($"RecReady", AssignerRegularity.CurrentDawFirstChannelType, LayerToVirtualMidiPortMapper.GetDawsFirstChanPerPort (portRegular)),
                null, null, true);
        }

        /// <summary>
        /// Each call joins an up or forward id with a down or back id into one named scroll
        /// function with its legend; the nudge pair passes 50 where the other two pass 0.
        /// </summary>
        private void BuildEncoderScrollFunctions (AssignerRegularity regularity, int regular)
        {
            new SwitchesToScroll (new FunctionId ("ChanUp", regularity, regular),
                new FunctionId ("ChanDown", regularity, regular), "EncoderChanScroll", new[] {"CHAN<>"}, null, 0);

            new SwitchesToScroll (new FunctionId ("Fw", regularity, regular),
                new FunctionId ("Rw", regularity, regular), "EncoderTimelineScroll", new[] {"TIMELINE<>"}, null, 0);

            new SwitchesToScroll (new FunctionId ("NudgeRight", regularity, regular),
                new FunctionId ("NudgeLeft", regularity, regular), "EncoderTimelineNudgeScroll", new[] {"NUDGE<>"}, null, 50);
        }


        /// <summary>
        /// In the scrub wrapper below, an unlit TcScrub LED yields 0 and a lit one yields 1,
        /// picking "JogWheel" or "EncoderTimelineScroll" in the order they are listed.
        /// </summary>
        private void CreateTransportWrapperFunctions (AssignerRegularity regularity, int regular)
        {
            // the cycle / loop button is a dual state cycle button on HUI
            new TwoToOneSwitch (new NetworkFunctionId ("Cycle", regularity, regular, 0, AssignerFunctionLocation.SingleLocalAssigner),
                new NetworkFunctionId ("Loop", regularity, regular, 0, AssignerFunctionLocation.SingleLocalAssigner),
                new FunctionId ($"CycleOrLoopMode", regularity, regular),
                new NetworkFunctionId ("DawPortConfiguredProtocol.IsHui", regularity, regular, 0, AssignerFunctionLocation.SingleLocalAssigner));

            // setup wrapper button for scrub

            var locateHuiShuttle = new FunctionForwardingAssignerFunction<LedValueEventArgs> (
                new FunctionId ("HuiNavModeEncoder.ScrubOrTimeline", regularity, regular),
                new FunctionId ("TcScrub", regularity, regular), AssignerFunctionLocation.SingleLocalAssigner,
                curLedValue => curLedValue.LedStatus == LedStatus.Unlit ? 0 : 1, AssignerFunctionLocation.SingleLocalAssigner,
                new FunctionId ("JogWheel", regularity, regular), new FunctionId ("EncoderTimelineScroll", regularity, regular));

            // Here the mapping is inverted: an unlit TcShuttle yields 1, which selects the scrub
            // wrapper built above, and a lit one yields 0, which selects "DoubleSpeedJogWheel".
            // Below, a HUI-based DAW type gives 0 (HuiNavModeEncoder), an MCU-based one gives 1
            // (SteppedJogWheel), and any other gives 2, which maps to NoFunctionId.
            new FunctionForwardingAssignerFunction<LedValueEventArgs> (
                new FunctionId ("HuiNavModeEncoder", regularity, regular),
                new FunctionId ("TcShuttle", regularity, regular), AssignerFunctionLocation.SingleLocalAssigner,
                curLedValue => curLedValue.LedStatus == LedStatus.Unlit ? 1 : 0, AssignerFunctionLocation.SingleLocalAssigner,
                new FunctionId ("DoubleSpeedJogWheel", regularity, regular), locateHuiShuttle.Id);

            // hui nav mode encoder and mcu nav mode encoder
            new FunctionForwardingAssignerFunction<EnumValueEventArgs<DawType>> (new FunctionId ($"NavModeEncoder", regularity, regular),
                new FunctionId ($"DawPortConfiguredProtocol", regularity, regular), AssignerFunctionLocation.SingleLocalAssigner,
                curDawType => DawTypeEx.IsHuiProtocolBased (curDawType.EnumValue) ? 0 :
                DawTypeEx.IsMcuProtocolBased (curDawType.EnumValue) ? 1 : 2,
                AssignerFunctionLocation.SingleLocalAssigner,
                new FunctionId ("HuiNavModeEncoder", regularity, regular),
                new FunctionId ($"SteppedJogWheel", regularity, regular), CommonFunctionIds.NoFunctionId);
        }
    }
}
