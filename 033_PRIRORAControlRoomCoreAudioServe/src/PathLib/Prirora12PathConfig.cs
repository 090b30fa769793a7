/*
 * A static table of the processing block types each Prirora12 path regularity contains, each list
 * in the order given. The table's keys also define the full set of Prirora12 path regularities.
 * PathInitialisation uses that set to build paths and map them to the main unit, and
 * IsPrirora12PathRegularity uses it for membership tests. Adding an entry to the table adds it to
 * both derived collections.
 */
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{
   [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1035:ICollection implementations have members that are not supported", Justification = "Reviewed. Suppression is OK here.")]
   internal static class Prirora12PathConfig
   {
      /// <summary>
      /// Holds 18 regularities. Each listed block type is built by
      /// ControlRoomPathProcessingBlockBuilder or, for types it has no case for such as WordClock,
      /// by its base builder.
      /// </summary>
      private static readonly IReadOnlyDictionary<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>> s_blockTypesIncluded = new Dictionary<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>>()
      {
         // Monitor section
         {
            AssignerRegularity.Prirora12Monitor,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Fader, Path.ProcessingBlockType.Pan, Path.ProcessingBlockType.DirectFeed, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12MonitorBuses,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Fader, Path.ProcessingBlockType.Pan, Path.ProcessingBlockType.BehaveAsMono, Path.ProcessingBlockType.Solo, Path.ProcessingBlockType.DirectFeed, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12SoloBus,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.SoloBus, Path.ProcessingBlockType.FollowMainMix, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12MonitorInputs,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Name, Path.ProcessingBlockType.Meter, Path.ProcessingBlockType.Fader, Path.ProcessingBlockType.Pan, Path.ProcessingBlockType.BusRouting }
         },
         {
            AssignerRegularity.Prirora12MonitorTalkbackInputs,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Talkback, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12MonitorBusRouting,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Meter, Path.ProcessingBlockType.MonitorMeter, Path.ProcessingBlockType.Fader, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12WordClockInput,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.WordClock }
         },

         // Main section
         {
            AssignerRegularity.Prirora12MainInput,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.IoName, Path.ProcessingBlockType.AnalogueInputConfig, Path.ProcessingBlockType.Meter }
         },

         {
            AssignerRegularity.Prirora12MainTalkbackInput,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Fader, Path.ProcessingBlockType.DirectFeed }
         },
         {
            AssignerRegularity.Prirora12SurroundIo,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.IoName, Path.ProcessingBlockType.Meter, Path.ProcessingBlockType.BusSettings, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12AltsAndTb,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.AltOutput, Path.ProcessingBlockType.Meter }
         },
         {
            AssignerRegularity.Prirora12MainOutput,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.IoName, Path.ProcessingBlockType.Meter, Path.ProcessingBlockType.Fader, Path.ProcessingBlockType.BusRouting, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12AesSource,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.FormatReporter, Path.ProcessingBlockType.Meter }
         },

         // Talkback section
         {
            AssignerRegularity.Prirora12TalkbackFromInput,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Mono, Path.ProcessingBlockType.DirectFeed, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12TalkbackFromClient,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Mono, Path.ProcessingBlockType.DirectFeed, Path.ProcessingBlockType.Output }
         },
         {
            AssignerRegularity.Prirora12TalkbackFromMics,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Output }
         },

         // Meter Section
         {
            AssignerRegularity.Prirora12Meter,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Meter, Path.ProcessingBlockType.FollowMainMix }
         },
         {
            AssignerRegularity.Prirora12MainUnit,
            new Path.ProcessingBlockType[] { Path.ProcessingBlockType.Output }
         }
      };

      /// <summary>
      /// Static initialisers run in textual order, so this must stay below the table; moved above
      /// it, the table would still be null here.
      /// </summary>
      private static readonly IReadOnlyList<AssignerRegularity> s_allPathRegularities = new List<AssignerRegularity>(s_blockTypesIncluded.Keys);

      /// <summary>
      /// A hash set copy gives fast membership checks for IsPrirora12PathRegularity.
      /// </summary>
      private static readonly HashSet<AssignerRegularity> s_allPathRegularitiesHashSet = new HashSet<AssignerRegularity>(s_allPathRegularities);

      public static IReadOnlyList<AssignerRegularity> AllPathRegularities { get { return s_allPathRegularities; } }

      /// <summary>
      /// Exposes the same table read-only, keyed by regularity.
      /// </summary>
      public static IReadOnlyDictionary<AssignerRegularity, IReadOnlyList<Path.ProcessingBlockType>> BlockTypesIncludedPerRegularity { get { return s_blockTypesIncluded; } }

      /// <summary>
      /// An extension method, so it reads as regularity.IsPrirora12PathRegularity(); it gives false
      /// for any regularity not keyed in the table.
      /// </summary>
      public static bool IsPrirora12PathRegularity(this AssignerRegularity regularity)
      {
         return s_allPathRegularitiesHashSet.Contains(regularity);
      }

      /// <summary>
      /// The solo bus regularity. It matches the Prirora12SoloBus entry in the table above.
      /// </summary>
      public static AssignerRegularity Prirora12SoloRegularity { get { return AssignerRegularity.Prirora12SoloBus; } }
   }
}
