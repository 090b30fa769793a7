/*
 * A reporter bound to one path that, once that path's regularity has been created, finds the path
 * and hands its format-aware and format-component-aware objects to the base FormattingReporter.
 * The constructor only stores the regularity and regular and registers the callback, so the
 * objects are passed on only when the callback runs. Either object may be null when the path lacks
 * it.
 */
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.PathLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{
   [SuppressMessage("Style", "SA1214:Readonly fields should appear before non-readonly fields", Justification = "Reviewed. Suppression is OK here.")]
   internal class PathFormattingReporter : FormattingReporter
   {
      private readonly AssignerRegularity m_regularity;
      private readonly int m_regular;

      public PathFormattingReporter(AssignerRegularity regularity, int regular)
      {
         m_regularity = regularity;
         m_regular = regular;

         PathBuilder.Instance.CallWhenRegularityCreated(regularity, RegularityCreated);
      }

      private void RegularityCreated(AssignerRegularity regularityCreated)
      {
         // The callback is registered for m_regularity only, so any other regularity here breaks
         // that pairing.
         PriroraAssert.Assert(regularityCreated == m_regularity);

         IFormatAware formatAware = null;
         IFormatComponentAware formatComponentAware = null;

         // If no path is found, or it implements neither interface, both objects stay null and the
         // base receives nulls.
         Path path = PathBuilder.Instance.PathStore.FindPath(m_regularity, m_regular);

         if (path is IHasFormatAware hasFormatAware)
         {
            formatAware = hasFormatAware.FormatAware;
         }

         if (path is IHasFormatComponentAware hasFormatComponentAware)
         {
            formatComponentAware = hasFormatComponentAware.FormatComponentAware;
         }

         SetObjectsToReport(formatAware, formatComponentAware);
      }
   }
}
