/*
 * Builds centre sections in two phases that share one locked dictionary.
 * BuildPrirora12CentreSection registers the design-parameters storage file for the Prirora12
 * centre-section regularity. It then creates one Prirora12CentreSection per regular, runs early
 * init on each and stores the list under the regularity.
 * CompletePrirora12PostPathCentreSectionInit later takes that list out and runs post-path init on
 * each section. For a given regularity, Complete must follow Build, and each pairing works once.
 */
using PRIRORA.AudioServer.Common.CentreSectionLib;
using PRIRORA.GenericFunctionLib.GenericStorageLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib
{
   public class CentreSectionInitialisation : Singleton<CentreSectionInitialisation>
   {
      const AssignerRegularity Prirora12CentreSectionRegularity = AssignerRegularity.Prirora12CentreSection;

      /// <summary>
      /// Holds sections that have had early init but not post-path init, keyed by regularity; an
      /// entry lives only between the build and complete calls. A second build for the same
      /// regularity before completion makes Dictionary.Add throw.
      /// </summary>
      private readonly Dictionary<AssignerRegularity, IReadOnlyList<CentreSection>> m_partiallyInitialisedCentreSections = new Dictionary<AssignerRegularity, IReadOnlyList<CentreSection>>();

      public void BuildPrirora12CentreSection()
      {
         BuildCentreSections(Prirora12CentreSectionRegularity, FileStorageFileId.DesignParameters,
                             (regularity, regular) => new Prirora12CentreSection(regularity, regular));
      }

      public void CompletePrirora12PostPathCentreSectionInit()
      {
         CompleteCentreSectionInit(Prirora12CentreSectionRegularity);
      }

      private void BuildCentreSections(AssignerRegularity centreSectionRegularity, FileStorageFileId fileStorageFileId, Func<AssignerRegularity, int, CentreSection> createCentreSection)
      {
         // Registered before any section is created, so sections built in the loop below already
         // find their default storage file.
         MementoFileStorageFileIdMap.RegisterDefaultFileIdForRegularity(centreSectionRegularity, fileStorageFileId);

         var centreSectionImplementors = new List<CentreSection>();

         foreach (var centreSectionRegular in centreSectionRegularity.AllRegulars())
         {
            var csi = createCentreSection(centreSectionRegularity, centreSectionRegular);
            centreSectionImplementors.Add(csi);

            // Early init runs right after each section is created, in regular order, before the
            // next one is built.
            csi.PerformEarlyInit();
         }

         lock (m_partiallyInitialisedCentreSections)
         {
            m_partiallyInitialisedCentreSections.Add(centreSectionRegularity, centreSectionImplementors);
         }
      }

      private void CompleteCentreSectionInit(AssignerRegularity centreSectionRegularity)
      {
         IReadOnlyList<CentreSection> centreSectionImplementors;

         lock (m_partiallyInitialisedCentreSections)
         {
            if (m_partiallyInitialisedCentreSections.TryGetValue(centreSectionRegularity, out centreSectionImplementors))
            {
               // Removing the entry means a repeat completion for the same regularity finds
               // nothing and takes the assert branch.
               m_partiallyInitialisedCentreSections.Remove(centreSectionRegularity);
            }
            else
            {
                PriroraAssert.Fail($"CentreSectionInitialisation.CompleteCentreSectionInit called for {centreSectionRegularity}, but no stored CentreSections found");
            }
         }

         // When the lookup failed, TryGetValue leaves the list null, so no post-path init runs.
         if (centreSectionImplementors != null)
         {
            foreach (var centreSectionImplementor in centreSectionImplementors)
            {
               // Post-path init runs outside the lock, on the list already taken out of the
               // dictionary.
               centreSectionImplementor.PerformPostPathInit();
            }
         }
      }
   }
}
