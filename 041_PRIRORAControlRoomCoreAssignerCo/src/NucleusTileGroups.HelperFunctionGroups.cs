/*
 * Builds, for one tile, nested control and function groups for the nucleus tile helpers, adding
 * each new group under a parent the caller passes in, with names and regularity matching between
 * the two trees.
 */
using System.Globalization;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Plugin;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Utils;

namespace PRIRORA.ControlRoomCore.AssignerConfig {
	public partial class NucleusTileGroups : GroupBuilder {
		/// <summary>
		/// The helper control group built below uses this same name, regularity and tile, with zero
		/// as the last value.
		/// </summary>
		private FunctionGroupId GetHelperFunctionGroupId(int tileRegular) => new FunctionGroupId("NucleusTileHelpers", AssignerRegularity.NucApp, tileRegular, 0);

		private void BuildHelperFunctionControlGroups(ControlGroup parentConGroup, int tileRegular) {
			ControlGroup nucleusTileHelper = new ControlGroup("NucleusTileHelpers", AssignerRegularity.NucApp, tileRegular, 0);
			parentConGroup.AddControlGroup(nucleusTileHelper);
			ControlGroup layerGroup = new ControlGroup("NucleusTileHelpers.Layer", AssignerRegularity.NucApp, tileRegular, 0);
			nucleusTileHelper.AddControlGroup(layerGroup);
			layerGroup.AddControl("CurrentLayerLayerOption.Control");
		}

		private void BuildHelperFunctionFunctionGroups(FunctionGroup parentFuncGroup, int tileRegular) {
			FunctionGroup nucleusTileHelper = new FunctionGroup(GetHelperFunctionGroupId(tileRegular));
			parentFuncGroup.AddFunctionGroup(nucleusTileHelper, null);
			nucleusTileHelper.AddBlankFunctionGroup("LayerSwap");

			foreach (int layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LTotal)) {
				// Invariant culture keeps the digits the same under any locale, so layer 3 gives
				// the name NucleusTileHelpers.Layer3.
				string layerNo = layer.ToString(CultureInfo.InvariantCulture);
				FunctionGroup layerGroup = new FunctionGroup("NucleusTileHelpers.Layer" + layerNo, AssignerRegularity.NucApp, tileRegular, 0);
				layerGroup.AddFunction("LayerOptionSelection", AssignerRegularity.LTotal, layer, 0);
			}
		}
	}
}
