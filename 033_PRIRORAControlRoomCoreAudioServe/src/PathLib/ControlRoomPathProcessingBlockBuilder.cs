/*
 * A factory that turns a processing block type plus a regularity, regular and parent path into a
 * concrete block for control room paths. Each option comes from static ControlRoomCorePathConfig
 * queries on the regularity; the pathConfig given to the constructor is only passed to the base
 * builder. A type with no case here, such as WordClock, falls through to the base builder's
 * MakeBlock. So does Meter when no meter type is configured. PathInitialisation registers one
 * instance with Path, so every block built for its paths comes through here.
 */
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{
   public class ControlRoomPathProcessingBlockBuilder : PathProcessingBlockBuilder
   {
      public ControlRoomPathProcessingBlockBuilder(PathConfig pathConfig)
         : base(pathConfig)
      {
      }

      /// <summary>
      /// Each case either assigns a block or leaves it null; the null check after the switch is the
      /// single fallback point to the base implementation.
      /// </summary>
      public override ProcessingBlock MakeBlock(Path.ProcessingBlockType blockType, AssignerRegularity regularity, int regular, Path parentPath)
      {
         ProcessingBlock processingBlock = null;

         switch (blockType)
         {
            case Path.ProcessingBlockType.IoName:
               // The sibling-formatted, configurable-format and stereo-default flags come from
               // config; the second, fifth and sixth positional flags are fixed to false.
               processingBlock = MakeFormatBlock(regularity, regular, parentPath, ControlRoomCorePathConfig.RegularityRequiresSiblingFormattedPath(regularity), false, ControlRoomCorePathConfig.RegularityHasConfigurableFormat(regularity), ControlRoomCorePathConfig.RegularityDefaultsToStereo(regularity), false, false);
               break;

            case Path.ProcessingBlockType.Fader:
               // The cut is included by default; the config names the regularities that leave it
               // out, hence the negation.
               bool hasCut = !ControlRoomCorePathConfig.FaderBlockDoesntIncludeCut(regularity);
               bool isAppliedInFirmware = ControlRoomCorePathConfig.FaderBlockIsAppliedInFirmware(regularity);

               bool defaultToZeroDb = ControlRoomCorePathConfig.FaderBlockFaderDefaultsToZeroDb(regularity);

               // Faders not applied in firmware get a gain-reporting block; firmware faders get a
               // firmware block, both with the same cut and zero-dB options.
               if (!isAppliedInFirmware)
               {
                  processingBlock = new GainReporterFaderProcessingBlock(regularity, regular, hasCut, defaultToZeroDb);
               }
               else
               {
                  processingBlock = new FirmwareFaderProcessingBlock(regularity, regular, hasCut, defaultToZeroDb);
               }

               break;

            case Path.ProcessingBlockType.Pan:
               // Pan blocks belong to the Monitor auto section; XY, balance and individual-leg
               // modes come from config, and the second flag is fixed false.
               processingBlock = new PanProcessingBlock(regularity, regular, AutoSection.Monitor,
                                                        ControlRoomCorePathConfig.RegularityUsesXyPanners(regularity),
                                                        false,
                                                        ControlRoomCorePathConfig.RegularityUsesBalancePanners(regularity),
                                                        ControlRoomCorePathConfig.RegularityUsesIndividualLegPanners(regularity));
               break;

            case Path.ProcessingBlockType.Solo:
               // Built from the parent path rather than the regularity and regular; the solo bus
               // it targets and its AFL and fader-gain options come from config.
               processingBlock = new SoloProcessingBlock(parentPath,
                                                         ControlRoomCorePathConfig.GetSoloBusRegularity(regularity),
                                                         ControlRoomCorePathConfig.SoloBlockSoloGainIncludesFaderGain(regularity),
                                                         ControlRoomCorePathConfig.SoloBlockHasAfl(regularity));
               break;

            case Path.ProcessingBlockType.BusRouting:
               // Destination info is looked up by the parent path's regularity, not by the
               // regularity argument passed for the block.
               BusRoutingProcessingBlock.DestBusInfo[] destBusInfo = ControlRoomCorePathConfig.GetBusRoutingDestInfo(parentPath.Regularity);
               processingBlock = new BusRoutingProcessingBlock(regularity, regular, parentPath, AutoSection.Master, destBusInfo);
               break;

            case Path.ProcessingBlockType.BusSettings:
               // Config returns both the default feed point and the set of valid feed points
               // through out arguments.
               ControlRoomCorePathConfig.GetDestBusDefaultFeedPointInfo(regularity, out EnumValueEventArgs<BusFeedPoint> busFeedPointDefault, out var busFeedPointValidFlags);
               processingBlock = new BusSettingsProcessingBlock(regularity, regular, busFeedPointDefault, busFeedPointValidFlags);
               break;

            case Path.ProcessingBlockType.DirectFeed:
               // The bus mapping depends on the regular as well as the regularity, so each direct
               // feed can map differently.
               processingBlock = new DirectFeedProcessingBlock(regularity, regular, ControlRoomCorePathConfig.GetDirectFeedBusMapping(regularity, regular));
               break;

            case Path.ProcessingBlockType.Talkback:
               processingBlock = new TalkbackProcessingBlock(regularity, regular);
               break;

            case Path.ProcessingBlockType.Mono:
               processingBlock = new MonoProcessingBlock(regularity, regular);
               break;

            case Path.ProcessingBlockType.BehaveAsMono:
               // Receives the source regularities that feed this regularity as a bus-routing
               // destination.
               processingBlock = new BehaveAsMonoProcessingBlock(parentPath, ControlRoomCorePathConfig.GetSourceRegularitiesFeedingBusRoutingDest(regularity));
               break;

            case Path.ProcessingBlockType.SoloBus:
               {
                  // A non-null monitor bus means this solo bus also feeds that bus; null gives a
                  // plain solo bus. The cast lets the conditional operator give one type.
                  RegularAndRegularity monitorBusFed = ControlRoomCorePathConfig.SoloBusBlockFeedsMonitorBus(regularity);

                  processingBlock = monitorBusFed != null ? new MonitorFeedingSoloBusProcessingBlock(regularity, regular, monitorBusFed.Regularity, monitorBusFed.Regular) : (ProcessingBlock)new SoloBusProcessingBlock(regularity, regular);
               }
               break;

            case Path.ProcessingBlockType.Output:
               // All output options are per-regularity config flags, passed by name.
               processingBlock = new OutputProcessingBlock(regularity, regular,
                                                           hasConfigurableOutputMode: ControlRoomCorePathConfig.RegularityHasConfigurableOutputMode(regularity),
                                                           createOutputLevelParameter: ControlRoomCorePathConfig.RegularityHasOutputLevelParameter(regularity),
                                                           createUnbalancedOutputFunction: ControlRoomCorePathConfig.RegularityHasUnbalancedOutputFunction(regularity),
                                                           unbalancedOutputOnlyValidWhenForcedMono: ControlRoomCorePathConfig.RegularityHasUnbalancedOutputOptionOnlyWhenMono(regularity),
                                                           createHeadphoneGainModeFunction: ControlRoomCorePathConfig.HasHeadphoneGainModeFunction(regularity));
               break;

            case Path.ProcessingBlockType.FollowMainMix:
               processingBlock = new FollowMainMixProcessingBlock(parentPath, ControlRoomCorePathConfig.RegularityDefaultsToFollowMainMix(regularity));
               break;

            case Path.ProcessingBlockType.AltOutput:
               processingBlock = new AltOutputProcessingBlock(regularity, regular);
               break;

            case Path.ProcessingBlockType.FormatReporter:
               processingBlock = new FormatReporterProcessingBlock(regularity, regular);
               break;

            case Path.ProcessingBlockType.Name:
               // A single config flag decides both the scribble strip and the path name, so they
               // are always created together.
               bool pathHasPathNameAndScribbleStrip = ControlRoomCorePathConfig.RegularityHasPathNameAndScribbleStrip(regularity);
               processingBlock = new NameProcessingBlock(regularity, regular,
                                                         createScribbleStrip: pathHasPathNameAndScribbleStrip,
                                                         createPathName: pathHasPathNameAndScribbleStrip,
                                                         displayingRegularAsLetter: ControlRoomCorePathConfig.RegularityDisplayingRegularAsLetter(regularity));
               break;

            case Path.ProcessingBlockType.MonitorMeter:
               processingBlock = new MonitorProcessingBlock(regularity, regular);
               break;

            case Path.ProcessingBlockType.AnalogueInputConfig:
               // The out flag is read only when there is no instrument mode. With hasInstrument
               // true the fourth argument is false; with it false and the flag true, the argument
               // is true.
               bool hasInstrument = ControlRoomCorePathConfig.PathHasInstrumentMode(regularity, regular, out var unitIsNiceSpecific);

               processingBlock = new AnalogueInputProcessingBlock(regularity, regular, hasInstrument, !hasInstrument && unitIsNiceSpecific);

               break;

            case Path.ProcessingBlockType.Meter:
               // A null meter type leaves the block null, so Meter is then built by the base
               // builder. Sibling-formatted regularities format only on the monitor section;
               // others meter as mono.
               var meterType = ControlRoomCorePathConfig.PathMeterTypeForRegularity(regularity);
               if (meterType != null)
               {
                  processingBlock = new MeterProcessingBlock(regularity, regular,
                                                             meterType: meterType.Value,
                                                             formattedMeterBehaviour: ControlRoomCorePathConfig.RegularityRequiresSiblingFormattedPath(regularity) ? MeterFormatBehaviour.FormatOnlyOnMonitorSection : MeterFormatBehaviour.Mono);
               }

               break;
         }

         // For example, the WordClock type listed for Prirora12WordClockInput has no case above
         // and is built here.
         if (processingBlock == null)
         {
            processingBlock = base.MakeBlock(blockType, regularity, regular, parentPath);
         }

         return processingBlock;
      }
   }
}
