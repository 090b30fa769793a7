/*
 * Base type for a family of network-serialized argument objects, each carrying display state for a
 * value: input and output validity, how it is displayed, a base LED colour, display units,
 * candidate legend strings and the set of surface ids touching it. Two serializers are served at
 * once: protobuf-net finds subclasses through the ProtoInclude tags, while the data-contract
 * serializer asks GetKnownTypes for a static type set that AddKnownTypes can extend. Legend
 * selection picks the longest string that fits a character limit, optionally compacting the
 * shortest one when none fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

#pragma warning disable 1591

namespace PRIRORA.NetworkTypes
{
    // Each ProtoInclude tag is the number protobuf-net writes to say which subclass follows, so a
    // tag must stay with its type while peers exchange this data: moving a number to another type
    // would make old messages decode as the wrong class. The tags start at 100, above the
    // ProtoMember numbers 1 to 7 declared below, because subtype tags and member numbers share one
    // field-number space in this type. A new subclass needs its own unused tag here and, for the
    // data-contract path, an entry in s_knownTypes.
    [DataContract]
    [KnownType("GetKnownTypes")]
    [ProtoInclude(100, typeof(RealPrepareEventArgs))]
    [ProtoInclude(101, typeof(IntPrepareEventArgs))]
    [ProtoInclude(102, typeof(MeterPrepareEventArgs))]
    [ProtoInclude(104, typeof(MeterGraphPrepareEventArgs))]
    [ProtoInclude(105, typeof(ProcessingOrderPrepareEventArgs))]
    [ProtoInclude(106, typeof(EnumPrepareEventArgs<DelayMode>))]
    [ProtoInclude(107, typeof(EnumPrepareEventArgs<SampleRate>))]
    [ProtoInclude(108, typeof(EnumPrepareEventArgs<UnitsSystem>))]
    [ProtoInclude(109, typeof(EnumPrepareEventArgs<LedColourType>))]
    [ProtoInclude(110, typeof(EnumPrepareEventArgs<TimecodeLib.eFrameRate>))]
    [ProtoInclude(111, typeof(EnumPrepareEventArgs<AnalogueInputMode>))]
    [ProtoInclude(112, typeof(EnumPrepareEventArgs<ChannelSource>))]
    [ProtoInclude(113, typeof(EnumPrepareEventArgs<ConnectivityMode>))]
    [ProtoInclude(114, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.NoteValue>))]
    [ProtoInclude(115, typeof(EnumPrepareEventArgs<PathMainSoloFeedPoint>))]
    [ProtoInclude(116, typeof(EnumPrepareEventArgs<PhaseScopeLeqIntegration>))]
    [ProtoInclude(117, typeof(EnumPrepareEventArgs<PhaseScopeMeterType>))]
    [ProtoInclude(118, typeof(EnumPrepareEventArgs<PhaseScopePeakHoldTime>))]
    [ProtoInclude(119, typeof(EnumPrepareEventArgs<ReverbHallERType>))]
    [ProtoInclude(120, typeof(EnumPrepareEventArgs<SoloBusToFeed>))]
    [ProtoInclude(121, typeof(EnumPrepareEventArgs<SyncSource>))]
    [ProtoInclude(122, typeof(EnumPrepareEventArgs<CueManagerMode>))]
    [ProtoInclude(123, typeof(EnumPrepareEventArgs<AutomationSceneRecallMode>))]
    [ProtoInclude(124, typeof(EnumPrepareEventArgs<BacklightColour>))]
    [ProtoInclude(125, typeof(EnumPrepareEventArgs<Model>))]
    [ProtoInclude(126, typeof(EnumPrepareEventArgs<BusCompAttack>))]
    [ProtoInclude(127, typeof(EnumPrepareEventArgs<BusCompRelease>))]
    [ProtoInclude(128, typeof(EnumPrepareEventArgs<BusCompRatio>))]
    [ProtoInclude(129, typeof(EnumPrepareEventArgs<MasterTileMuteUserMode>))]
    [ProtoInclude(130, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PannerDownmix>))]
    [ProtoInclude(131, typeof(EnumPrepareEventArgs<PathLabelLcd>))]
    [ProtoInclude(132, typeof(EnumPrepareEventArgs<PhysicalModel>))]
    [ProtoInclude(133, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.StereoChannelMonoMode>))]
    [ProtoInclude(134, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.SoloChannelDirectInput>))]
    [ProtoInclude(135, typeof(EnumPrepareEventArgs<QueryMode>))]
    [ProtoInclude(136, typeof(EnumPrepareEventArgs<ShowMode>))]
    [ProtoInclude(137, typeof(EnumPrepareEventArgs<StereoMonitoringLegChoice>))]
    [ProtoInclude(138, typeof(EnumPrepareEventArgs<BassManagementFilterOrder>))]
    [ProtoInclude(139, typeof(EnumPrepareEventArgs<FormatMonitoringMuteSoloMode>))]
    [ProtoInclude(140, typeof(EnumPrepareEventArgs<AutoBpmSignalType>))]
    [ProtoInclude(141, typeof(EnumPrepareEventArgs<DynamicsFilterType>))]
    [ProtoInclude(142, typeof(EnumPrepareEventArgs<StereoIdentType>))]
    [ProtoInclude(143, typeof(EnumPrepareEventArgs<StereoIdentGainOption>))]
    [ProtoInclude(144, typeof(EnumPrepareEventArgs<GeneratorFunction>))]
    [ProtoInclude(145, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorSoloSource>))]
    [ProtoInclude(146, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorMonitorSource>))]
    [ProtoInclude(147, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorMode>))]
    [ProtoInclude(148, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorSource>))]
    [ProtoInclude(149, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionAFLSource>))]
    [ProtoInclude(150, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionPFLSource>))]
    [ProtoInclude(151, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.MiscLevelMode>))]
    [ProtoInclude(152, typeof(EnumPrepareEventArgs<DownMixerAttenuation>))]
    [ProtoInclude(153, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathFaderType>))]
    [ProtoInclude(154, typeof(BusFeedPrepareEventArgs))]
    [ProtoInclude(156, typeof(TimecodeLib.TimecodeSourcePrepareEventArgs))]
    [ProtoInclude(157, typeof(LissajousGraphPrepareEventArgs))]
    [ProtoInclude(158, typeof(JellyfishGraphPrepareEventArgs))]
    [ProtoInclude(159, typeof(EnumPrepareEventArgs<Redundancy.RedundancyRank>))]
    [ProtoInclude(160, typeof(RegularityRegularPrepareEventArgs))]
    [ProtoInclude(161, typeof(EnumPrepareEventArgs<MultiBandCompSoloSource>))]
    [ProtoInclude(162, typeof(EnumPrepareEventArgs<LoudnessMeterMode>))]
    [ProtoInclude(163, typeof(EnumPrepareEventArgs<SwapMode>))]
    [ProtoInclude(164, typeof(EnumPrepareEventArgs<LoudnessDisplayMode>))]
    [ProtoInclude(165, typeof(EnumPrepareEventArgs<LoudnessUnitsStyle>))]
    [ProtoInclude(166, typeof(EnumPrepareEventArgs<LoudnessMeterScaleMax>))]
    [ProtoInclude(168, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.FaderFeelMode>))]
    [ProtoInclude(169, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.KvmDisplayConnections>))]
    [ProtoInclude(170, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.MonitorSectionId>))]
    [ProtoInclude(171, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathProcessingLocation>))]
    [ProtoInclude(172, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathLinkMode>))]
    [ProtoInclude(173, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathNumberingScheme>))]
    [ProtoInclude(174, typeof(EnumPrepareEventArgs<VideoFormat>))]
    [ProtoInclude(175, typeof(EnumPrepareEventArgs<TransmissionMode>))]
    [ProtoInclude(176, typeof(EnumPrepareEventArgs<DawType>))]
    [ProtoInclude(177, typeof(EnumPrepareEventArgs<AmbisonicsMultiSpeakerDecoderType>))]
    [ProtoInclude(178, typeof(DeltaPrepareEventArgs))]
    [ProtoInclude(179, typeof(EnumPrepareEventArgs<AmbisonicsDecoderOutputTarget>))]
    [ProtoInclude(180, typeof(EnumPrepareEventArgs<AmbisonicsBinauralVirtualSpeakerArray>))]
    [ProtoInclude(181, typeof(EnumPrepareEventArgs<AmbisonicsBinauralHrtfData>))]
    [ProtoInclude(182, typeof(EnumPrepareEventArgs<AmbisonicsRegularArrayShelfFreq>))]
    [ProtoInclude(183, typeof(EnumPrepareEventArgs<AmbisonicsComponentOrdering>))]
    [ProtoInclude(184, typeof(EnumPrepareEventArgs<AmbisonicsNormalisation>))]
    [ProtoInclude(185, typeof(EnumPrepareEventArgs<NetworkTypes.IODevice.BlacklightPortMode>))]
    [ProtoInclude(186, typeof(EnumPrepareEventArgs<DawAutoMode>))]
    [ProtoInclude(187, typeof(EnumPrepareEventArgs<HibernationState>))]
    [ProtoInclude(188, typeof(EnumPrepareEventArgs<HibernationSource>))]
    [ProtoInclude(189, typeof(EnumPrepareEventArgs<AmbisonicsDecoderMultiSpeakerFormat>))]
    [ProtoInclude(190, typeof(EnumPrepareEventArgs<AmbisonicsOrder>))]
    [ProtoInclude(191, typeof(EnumPrepareEventArgs<AmbisonicsDecoderMode>))]
    [ProtoInclude(192, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathSelectMode>))]
    [ProtoInclude(193, typeof(EnumPrepareEventArgs<AutoPanLfoShape>))]
    [ProtoInclude(194, typeof(EnumPrepareEventArgs<TfAnalyserFftLength>))]
    [ProtoInclude(195, typeof(EnumPrepareEventArgs<TfAnalyserIrDisplayMode>))]
    [ProtoInclude(196, typeof(EnumPrepareEventArgs<TfAnalyserAveragingMode>))]
    [ProtoInclude(197, typeof(EnumPrepareEventArgs<TfAnalyserGraph>))]
    [ProtoInclude(198, typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionFormatComponentSwitchMode>))]
    [ProtoInclude(199, typeof(EnumPrepareEventArgs<AutomationMode>))]
    [ProtoInclude(200, typeof(EnumPrepareEventArgs<AmbisonicsTranscoderInputFormat>))]
    [ProtoInclude(201, typeof(EnumPrepareEventArgs<AmbisonicsDecoderSpeakerPairWidth>))]
    [ProtoInclude(202, typeof(EnumPrepareEventArgs<NetworkTypes.IODevice.PhysicalPortMode>))]
    [ProtoInclude(203, typeof(EnumPrepareEventArgs<SnmpPrivacyProtocol>))]
    [ProtoInclude(204, typeof(EnumPrepareEventArgs<SnmpAuthenticationProtocol>))]
    [ProtoInclude(205, typeof(EnumPrepareEventArgs<MasterTileMuteOrMuteUserMode>))]
    [ProtoInclude(206, typeof(EnumPrepareEventArgs<ScreenID>))]
    [ProtoInclude(207, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.DeviceListSortingType>))]
    [ProtoInclude(208, typeof(EnumPrepareEventArgs<DynamicEqTriggerMode>))]
    [ProtoInclude(209, typeof(EncryptedTextPrepareEventArgs))]
    [ProtoInclude(210, typeof(EnumPrepareEventArgs<FftOverlayPathFeedPoint>))]
    [ProtoInclude(211, typeof(EnumPrepareEventArgs<FftOverlayControllerType>))]
    [ProtoInclude(212, typeof(EnumPrepareEventArgs<FftOverlaySectionFeedPoint>))]
    [ProtoInclude(213, typeof(EnumPrepareEventArgs<BlitzerNominalRatio>))]
    [ProtoInclude(214, typeof(EnumPrepareEventArgs<NetworkTypes.OSC.OscDeviceType>))]
    [ProtoInclude(215, typeof(EnumPrepareEventArgs<SoftKeyFunctionType>))]
    [ProtoInclude(216, typeof(ScrollPrepareEventArgs))]
    [ProtoInclude(217, typeof(EnumPrepareEventArgs<NucleusXGraphicsLowZoneMode>))]
    [ProtoInclude(218, typeof(EnumPrepareEventArgs<NcGraphicsTopMode>))]
    [ProtoInclude(219, typeof(EnumPrepareEventArgs<DawAutoStatus>))]
    [ProtoInclude(220, typeof(EnumPrepareEventArgs<NcGraphicsHuiLayoutSubMode>))]
    [ProtoInclude(221, typeof(EnumPrepareEventArgs<NcGraphicsMcuLayoutSubMode>))]
    [ProtoInclude(222, typeof(EnumPrepareEventArgs<PrimarySourceExpanderTimeConstant>))]
    [ProtoInclude(223, typeof(EnumPrepareEventArgs<PrimarySourceExpanderDetectorMode>))]
    [ProtoInclude(224, typeof(EnumPrepareEventArgs<NetworkTypes.Enums.NcUc1GraphicsMode>))]
    [ProtoInclude(225, typeof(EnumPrepareEventArgs<AudioProcessingPack>))]
    [ProtoInclude(226, typeof(EnumPrepareEventArgs<TileScreenSaverState>))]
    [ProtoInclude(227, typeof(EnumPrepareEventArgs<DigitalAudioProtocol>))]
    [ProtoInclude(229, typeof(EnumPrepareEventArgs<LoopbackSource>))]
    [ProtoInclude(230, typeof(EnumPrepareEventArgs<UserKeyAssignment>))]
    [ProtoInclude(231, typeof(EnumPrepareEventArgs<HeadphoneGainMode>))]
    [ProtoInclude(232, typeof(EnumPrepareEventArgs<NetworkTypes.OSC.DbSoundscapeMappingArea>))]
    [ProtoInclude(233, typeof(EnumPrepareEventArgs<NetworkTypes.OSC.DbSoundscapeAxis>))]
    [ProtoInclude(234, typeof(EnumPrepareEventArgs<NetworkTypes.OSC.DbSoundscapeDelay>))]
    [ProtoInclude(235, typeof(SelectableItemListPrepareArgs))]
    [ProtoContract]
    public class PrepareEventArgs : AssignerArgs, ICloneable
    {
        #region Static members
        // Known types for the data-contract serializer, read through GetKnownTypes via the
        // KnownType attribute. This list is kept by hand apart from the ProtoInclude tags and is
        // not identical to them: it also names the non-generic EnumPrepareEventArgs, the nested
        // MeterPrepareEventArgs.DspPeakSourceInfo and several real-valued subclasses that have no
        // tag above. The set also serves as the lock object in AddKnownTypes and GetKnownTypes.
        private static readonly HashSet<Type> s_knownTypes = new HashSet<Type>
        {
            typeof(RealPrepareEventArgs),
            typeof(IntPrepareEventArgs),
            typeof(MeterPrepareEventArgs),
            typeof(MeterPrepareEventArgs.DspPeakSourceInfo),
            typeof(MeterGraphPrepareEventArgs),
            typeof(ProcessingOrderPrepareEventArgs),
            typeof(EnumPrepareEventArgs),
            typeof(EnumPrepareEventArgs<DelayMode>),
            typeof(EnumPrepareEventArgs<SampleRate>),
            typeof(EnumPrepareEventArgs<UnitsSystem>),
            typeof(EnumPrepareEventArgs<LedColourType>),
            typeof(EnumPrepareEventArgs<TimecodeLib.eFrameRate>),
            typeof(EnumPrepareEventArgs<AnalogueInputMode>),
            typeof(EnumPrepareEventArgs<ChannelSource>),
            typeof(EnumPrepareEventArgs<ConnectivityMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.NoteValue>),
            typeof(EnumPrepareEventArgs<PathMainSoloFeedPoint>),
            typeof(EnumPrepareEventArgs<PhaseScopeLeqIntegration>),
            typeof(EnumPrepareEventArgs<PhaseScopeMeterType>),
            typeof(EnumPrepareEventArgs<PhaseScopePeakHoldTime>),
            typeof(EnumPrepareEventArgs<ReverbHallERType>),
            typeof(EnumPrepareEventArgs<SoloBusToFeed>),
            typeof(EnumPrepareEventArgs<SyncSource>),
            typeof(EnumPrepareEventArgs<CueManagerMode>),
            typeof(EnumPrepareEventArgs<AutomationSceneRecallMode>),
            typeof(EnumPrepareEventArgs<BacklightColour>),
            typeof(EnumPrepareEventArgs<Model>),
            typeof(EnumPrepareEventArgs<BusCompAttack>),
            typeof(EnumPrepareEventArgs<BusCompRelease>),
            typeof(EnumPrepareEventArgs<BusCompRatio>),
            typeof(EnumPrepareEventArgs<MasterTileMuteUserMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PannerDownmix>),
            typeof(EnumPrepareEventArgs<PathLabelLcd>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathProcessingLocation>),
            typeof(EnumPrepareEventArgs<PhysicalModel>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.StereoChannelMonoMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.SoloChannelDirectInput>),
            typeof(EnumPrepareEventArgs<QueryMode>),
            typeof(EnumPrepareEventArgs<ShowMode>),
            typeof(EnumPrepareEventArgs<StereoMonitoringLegChoice>),
            typeof(EnumPrepareEventArgs<BassManagementFilterOrder>),
            typeof(EnumPrepareEventArgs<FormatMonitoringMuteSoloMode>),
            typeof(EnumPrepareEventArgs<AutoBpmSignalType>),
            typeof(EnumPrepareEventArgs<DynamicsFilterType>),
            typeof(EnumPrepareEventArgs<StereoIdentType>),
            typeof(EnumPrepareEventArgs<StereoIdentGainOption>),
            typeof(EnumPrepareEventArgs<GeneratorFunction>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorSoloSource>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.StudioMonitorMonitorSource>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorMode>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionMainMonitorSource>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionAFLSource>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionPFLSource>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.MiscLevelMode>),
            typeof(EnumPrepareEventArgs<DownMixerAttenuation>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathFaderType>),
            typeof(BusFeedPrepareEventArgs),
            typeof(TimecodeLib.TimecodeSourcePrepareEventArgs),
            typeof(LissajousGraphPrepareEventArgs),
            typeof(JellyfishGraphPrepareEventArgs),
            typeof(EnumPrepareEventArgs<Redundancy.RedundancyRank>),
            typeof(RegularityRegularPrepareEventArgs),
            typeof(EnumPrepareEventArgs<MultiBandCompSoloSource>),
            typeof(EnumPrepareEventArgs<LoudnessMeterMode>),
            typeof(EnumPrepareEventArgs<SwapMode>),
            typeof(EnumPrepareEventArgs<LoudnessDisplayMode>),
            typeof(EnumPrepareEventArgs<LoudnessUnitsStyle>),
            typeof(EnumPrepareEventArgs<LoudnessMeterScaleMax>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.FaderFeelMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.KvmDisplayConnections>),
            typeof(RestrictedRealPrepareEventArgs),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.MonitorSectionId>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathLinkMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathNumberingScheme>),
            typeof(EnumPrepareEventArgs<VideoFormat>),
            typeof(EnumPrepareEventArgs<TransmissionMode>),
            typeof(EnumPrepareEventArgs<DawType>),
            typeof(EnumPrepareEventArgs<AmbisonicsMultiSpeakerDecoderType>),
            typeof(DeltaPrepareEventArgs),
            typeof(EnumPrepareEventArgs<AmbisonicsDecoderOutputTarget>),
            typeof(EnumPrepareEventArgs<AmbisonicsBinauralVirtualSpeakerArray>),
            typeof(EnumPrepareEventArgs<AmbisonicsBinauralHrtfData>),
            typeof(EnumPrepareEventArgs<AmbisonicsRegularArrayShelfFreq>),
            typeof(EnumPrepareEventArgs<AmbisonicsComponentOrdering>),
            typeof(EnumPrepareEventArgs<AmbisonicsNormalisation>),
            typeof(EnumPrepareEventArgs<NetworkTypes.IODevice.BlacklightPortMode>),
            typeof(EnumPrepareEventArgs<DawAutoMode>),
            typeof(EnumPrepareEventArgs<HibernationState>),
            typeof(EnumPrepareEventArgs<HibernationSource>),
            typeof(EnumPrepareEventArgs<AmbisonicsDecoderMultiSpeakerFormat>),
            typeof(EnumPrepareEventArgs<AmbisonicsOrder>),
            typeof(EnumPrepareEventArgs<AmbisonicsDecoderMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.PathSelectMode>),
            typeof(EnumPrepareEventArgs<AutoPanLfoShape>),
            typeof(EnumPrepareEventArgs<TfAnalyserFftLength>),
            typeof(EnumPrepareEventArgs<TfAnalyserIrDisplayMode>),
            typeof(EnumPrepareEventArgs<TfAnalyserAveragingMode>),
            typeof(EnumPrepareEventArgs<TfAnalyserGraph>),
            typeof(EnumPrepareEventArgs<AudioProcessingAssignerArgs.MonitorSectionFormatComponentSwitchMode>),
            typeof(EnumPrepareEventArgs<AutomationMode>),
            typeof(EnumPrepareEventArgs<AmbisonicsTranscoderInputFormat>),
            typeof(EnumPrepareEventArgs<AmbisonicsDecoderSpeakerPairWidth>),
            typeof(EnumPrepareEventArgs<NetworkTypes.IODevice.PhysicalPortMode>),
            typeof(EnumPrepareEventArgs<SnmpPrivacyProtocol>),
            typeof(EnumPrepareEventArgs<SnmpAuthenticationProtocol>),
            typeof(EnumPrepareEventArgs<MasterTileMuteOrMuteUserMode>),
            typeof(EnumPrepareEventArgs<ScreenID>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.DeviceListSortingType>),
            typeof(EnumPrepareEventArgs<DynamicEqTriggerMode>),
            typeof(EncryptedTextPrepareEventArgs),
            typeof(EnumPrepareEventArgs<FftOverlayPathFeedPoint>),
            typeof(EnumPrepareEventArgs<FftOverlayControllerType>),
            typeof(EnumPrepareEventArgs<FftOverlaySectionFeedPoint>),
            typeof(EnumPrepareEventArgs<BlitzerNominalRatio>),
            typeof(EnumPrepareEventArgs<NetworkTypes.OSC.OscDeviceType>),
            typeof(EnumPrepareEventArgs<SoftKeyFunctionType>),
            typeof(ScrollPrepareEventArgs),
            typeof(EnumPrepareEventArgs<NucleusXGraphicsLowZoneMode>),
            typeof(EnumPrepareEventArgs<NcGraphicsTopMode>),
            typeof(EnumPrepareEventArgs<DawAutoStatus>),
            typeof(EnumPrepareEventArgs<NcGraphicsHuiLayoutSubMode>),
            typeof(EnumPrepareEventArgs<NcGraphicsMcuLayoutSubMode>),
            typeof(DelayedValueRealPrepareEventArgs),
            typeof(EnumPrepareEventArgs<PrimarySourceExpanderTimeConstant>),
            typeof(EnumPrepareEventArgs<PrimarySourceExpanderDetectorMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.Enums.NcUc1GraphicsMode>),
            typeof(SendScrollReceiveRealPrepareEventArgs),
            typeof(EnumPrepareEventArgs<AudioProcessingPack>),
            typeof(EnumPrepareEventArgs<TileScreenSaverState>),
            typeof(EnumPrepareEventArgs<DigitalAudioProtocol>),
            typeof(EnumPrepareEventArgs<LoopbackSource>),
            typeof(EnumPrepareEventArgs<UserKeyAssignment>),
            typeof(EnumPrepareEventArgs<HeadphoneGainMode>),
            typeof(EnumPrepareEventArgs<NetworkTypes.OSC.DbSoundscapeMappingArea>), 
            typeof(EnumPrepareEventArgs<NetworkTypes.OSC.DbSoundscapeAxis>), 
            typeof(EnumPrepareEventArgs<NetworkTypes.OSC.DbSoundscapeDelay>), 
            typeof(SelectableItemListPrepareArgs)

        };

        // Lets code elsewhere register further subclasses for the data-contract serializer at run
        // time. Because the store is a HashSet, a type passed twice or already listed is held only
        // once.
        public static void AddKnownTypes(params Type[] types)
        {
            // PriroraAssert checks first the array and then each element, so a null array or a
            // null type fails the assertion before the lock is taken.
            PriroraAssert.Assert(types != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(types, type => type != null));
            // The lock serialises concurrent AddKnownTypes calls, since the set is static and
            // shared by all of them.
            lock (s_knownTypes)
            {
                s_knownTypes.AddRange(types);
            }
        }

        // The KnownType attribute names this method, so it must stay static, take no parameters
        // and return IEnumerable<Type>; the data-contract serializer calls it when it builds the
        // contract for this type.
        public static IEnumerable<Type> GetKnownTypes()
        {
            lock (s_knownTypes)
            {
                // Returns the set object itself rather than a copy, so types added later through
                // AddKnownTypes show up through the same reference.
                return s_knownTypes;
            }
        }
        #endregion

        #region Constructor
        // Starts each display field at its Unknown or NotSet member so a field that was never
        // filled in reads as unknown rather than as a real setting. Legends is left null, which
        // LegendNotLongerThan treats as having no legend. Data-contract deserialization creates
        // objects without running this constructor, so these defaults apply to objects made in
        // code and to serializers that call the parameterless constructor, such as protobuf-net by
        // default.
        public PrepareEventArgs()
        {
            InputValid = InputValidity.InputValidUnknown;
            OutputValid = OutputValidity.OutputValidUnknown;
            DisplayAs = DisplayAs.DisplayAsUnknown;
            BaseColour = LedColourType.NotSet;
            DisplayUnits = DisplayUnits.DisplayUnitsUnknown;
            // A null TouchedBy means no surface is touching; IsTouched treats an empty set the
            // same way.
            TouchedBy = null;
        }
        #endregion

        // ProtoMember numbers 1 to 7 are the wire identity of these properties, so renumbering one
        // breaks exchange with peers that use the old numbers; new members need numbers not used
        // here or by the ProtoInclude tags.
        [DataMember]
        [ProtoMember(1)]
        public InputValidity InputValid { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public OutputValidity OutputValid { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public DisplayAs DisplayAs { get; set; }
        [DataMember]
        [ProtoMember(4)]
        public LedColourType BaseColour { get; set; }
        [DataMember]
        [ProtoMember(5)]
        public DisplayUnits DisplayUnits { get; set; }
        // Candidate texts for one label; nothing here orders them, and LegendNotLongerThan picks
        // among them by length. Elements must not be null, because the legend search reads each
        // element's Length.
        [DataMember]
        [ProtoMember(6)]
        public string[] Legends { get; set; }
        // Ids of the surfaces recorded as touching, stored as short and shown as SurfaceId only in
        // TouchedByDiagString. Being a set, it holds a given surface id once however often it is
        // added.
        [DataMember]
        [ProtoMember(7)]
        public HashSet<short> TouchedBy { get; set; }

        // True only when TouchedBy is non-null and holds at least one id; a null set and an empty
        // set both count as untouched.
        public bool IsTouched
        {
            get
            {
                // Reading the property once into a local means the null check and Count look at
                // the same set even if another thread replaces TouchedBy in between.
                var touchedBy = TouchedBy;
                return touchedBy != null && touchedBy.Count > 0;
            }
        }

        /// <summary>
        /// Return the longest legend
        /// </summary>
        /// <returns></returns>
        public string LongestLegend()
        {
            // With int.MaxValue as the limit every legend fits, so this returns the first legend
            // of the greatest length, or an empty string when Legends is null, empty or holds only
            // empty strings; compaction is never requested.
            return LegendNotLongerThan(int.MaxValue);
        }

        /// <summary>
        /// Return the longest legend not exceeding the specified length
        /// </summary>
        /// <param name="maxChars">Maximum number of characters</param>
        /// <param name="compactLegendIfRequired">Compact shortest legend if it exceeds <param name="maxChars"></param></param>
        /// <returns></returns>
        public string LegendNotLongerThan(int maxChars,  bool compactLegendIfRequired = false)
        {
            // Delegates to the static overload with this object's Legends, so both overloads share
            // one selection rule.
            return LegendNotLongerThan(Legends, maxChars, compactLegendIfRequired);
        }

        /// <summary>
        /// Return the longest legend not exceeding the specified length
        /// </summary>
        public static string LegendNotLongerThan(string[] legends, int maxChars, bool compactLegendIfRequired = false)
        {
            // A null array gives an empty string at once, before the loop and without any
            // compaction.
            if (legends == null) return string.Empty;
            // One pass tracks two things: the longest legend that fits within maxChars, and the
            // shortest legend overall, which is the fallback for compaction.
            string longestLegend = null;
            string shortestLegend = null;
            int maxLength = 0;
            int minLength = int.MaxValue;
            for (int i = 0, n = legends.Length; i < n; i++)
            {
                var legend = legends[i];
                var legendLength = legend.Length;

                // The comparison is strictly greater, so among fitting legends of equal length the
                // earliest wins, and an empty legend never becomes longestLegend because maxLength
                // starts at 0. Example with {"Mute", "M", "Mu"} and maxChars 3: "Mute" is skipped
                // as too long, "M" is taken with length 1, then "Mu" replaces it with length 2, so
                // "Mu" is returned.
                if (legendLength > maxLength && legendLength <= maxChars)
                {
                    longestLegend = legend;
                    maxLength = legendLength;
                }

                // The shortest legend is tracked regardless of maxChars, and strict less-than
                // keeps the earliest of equally short legends. In the example above it ends as
                // "M".
                if (legendLength < minLength)
                {
                    shortestLegend = legend;
                    minLength = legendLength;
                }
            }

            // Any legend that fit is returned ahead of compaction, even when
            // compactLegendIfRequired is true.
            if (longestLegend != null) return longestLegend;

            // Reached only when nothing fits, for instance every legend is longer than maxChars,
            // maxChars is zero or negative, or all legends are empty. With {"Mute", "M", "Mu"} and
            // maxChars 0, requesting compaction returns "M".Compact(0). An empty array leaves
            // shortestLegend null and skips this branch.
            if (compactLegendIfRequired && shortestLegend != null)
                return shortestLegend.Compact(maxChars);

            // Without compaction, or with an empty array, callers get an empty string rather than
            // null.
            return string.Empty;
        }

        #region Debug/printing
        // Builds a diagnostic string by converting each short id to SurfaceId and appending its
        // string form with no separator between entries, in the set's enumeration order. A null or
        // empty set gives an empty string.
        public static string TouchedByDiagString(HashSet<short> touchedBy)
        {
            return touchedBy == null ? "" : touchedBy.Aggregate("", (current, surfaceId) => current + (SurfaceId)surfaceId);
        }

        public override string ToString()
        {
            // Appends the display fields to the base class text, with the legends inside brackets
            // and the touching surfaces in a second bracket pair only when TouchedBy is not null;
            // an empty set still prints as "[]".
            return base.ToString() + " " + InputValid + " " + OutputValid + " " + DisplayAs + " " + BaseColour + " " + DisplayUnits + " [" + Legends.AsString() + "] " +
                (TouchedBy == null ? "" : "[" + TouchedByDiagString(TouchedBy) + "]");
        }
        #endregion
    }
}
