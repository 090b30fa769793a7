/*
 * Sets up Prirora12 paths. The constructor registers the control room block builder with Path, so
 * blocks for paths built afterwards go through it. BuildPrirora12Paths registers the
 * design-parameters storage file for every Prirora12 path regularity, then runs the base
 * BuildPaths, which uses the overridden BuildPath to pick each path's class.
 * RegisterPrirora12PathToUnitMapping maps every Prirora12 path regular to the single main unit
 * regular.
 */
using PRIRORA.AudioServer.Common.PathLib;
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GenericFunctionLib.GenericStorageLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{
   public class PathInitialisation : SimplePathInitialisation
   {
      /// <summary>
      /// The `as` cast yields null when the builder singleton is not a PathInitialisation.
      /// </summary>
      public static PathInitialisation Instance => PathBuilder.SingleInstance as PathInitialisation;

      public PathInitialisation()
      {
         PRIRORA.AudioServer.PathLib.Path.RegisterProcessingBlockBuilder(new ControlRoomPathProcessingBlockBuilder(new ControlRoomCorePathConfig()));
      }

      public void RegisterPrirora12PathToUnitMapping()
      {
         const AssignerRegularity unitRegularity = AssignerRegularity.Prirora12MainUnit;

         // The mapping assumes exactly one main unit regular, and every path regular is mapped to
         // it. Prirora12MainUnit is itself a path regularity, so it maps to its own unit.
         PriroraAssert.Assert(unitRegularity.NumRegulars() == 1);
         int unitRegular = unitRegularity.Min();

         foreach (AssignerRegularity pathRegularity in Prirora12PathConfig.AllPathRegularities)
         {
            foreach (int pathRegular in pathRegularity.AllRegulars())
            {
               Singleton<PathToUnitMapper>.Instance.RegisterUnitRegularityRegularForPathRegularityRegular(pathRegularity, pathRegular, unitRegularity, unitRegular);
            }
         }
      }

      public void BuildPrirora12Paths()
      {
         BuildPathsAndRegisterStorageId(Prirora12PathConfig.AllPathRegularities, FileStorageFileId.DesignParameters);
      }

      protected override PRIRORA.AudioServer.PathLib.Path BuildPath(AssignerRegularity regularity, int regular)
      {
         // Regularities that need a sibling-formatted path get SiblingFormattedPath; all others
         // get SimpleFormattedPath with a null third argument.
         if (!ControlRoomCorePathConfig.RegularityRequiresSiblingFormattedPath(regularity))
         {
            return new SimpleFormattedPath(regularity, regular, null);
         }
         else
         {
            return new PRIRORA.AudioServer.Common.SiblingFormattedPath.SiblingFormattedPath(regularity, regular);
         }
      }

      public void BuildPathsAndRegisterStorageId(IReadOnlyList<AssignerRegularity> pathRegularities, FileStorageFileId fileStorageFileId)
      {
         foreach (var pathRegularity in pathRegularities)
         {
            // Storage ids are registered for all regularities before any path is built.
            MementoFileStorageFileIdMap.RegisterDefaultFileIdForRegularity(pathRegularity, fileStorageFileId);
         }

         BuildPaths(pathRegularities, initTimer: null);
      }
   }
}
