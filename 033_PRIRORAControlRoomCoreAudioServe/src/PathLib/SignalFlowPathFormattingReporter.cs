/*
 * Adds a NumLegsControlled count, recomputed at construction and on every format or
 * format-component change. The count is 1 when a format component object is set. Otherwise it is
 * the current format's component count, or 0 when there is no format object or format.
 */
using PRIRORA.NetworkTypes;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ControlRoomCore.AudioServer.PathLib
{
   [SuppressMessage("Style", "SA1214:Readonly fields should appear before non-readonly fields", Justification = "Reviewed. Suppression is OK here.")]
   internal class SignalFlowPathFormattingReporter : PathFormattingReporter
   {
      public int NumLegsControlled { get; private set; }

      public SignalFlowPathFormattingReporter(AssignerRegularity regularity, int regular) : base(regularity, regular)
      {
         UpdateNumLegsControlled();
      }

      protected override void UpdateOnFormatOrFormatComponentChanged()
      {
         UpdateNumLegsControlled();
      }

      private void UpdateNumLegsControlled()
      {
         // The component object takes precedence; without it, a format with 2 components gives 2,
         // and a null anywhere in the chain gives 0.
         NumLegsControlled = (FormatComponentAware != null) ? 1 : (FormatAware?.GetFormat()?.NumComponents).GetValueOrDefault();
      }
   }
}
