/*
 * Builds soft-key set names as space-separated strings from layer, layer option and tile values.
 * One method ends the name with a soft-key bank number, and the other ends it with a suffix the
 * caller supplies.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public static class UfGuiSoftKeyHelper
    {
        public static string GenerateSoftKeySetName(AssignerRegularity layerRegularity, int layerRegular,
                                                    LayerOption layerOption, AssignerRegularity tileRegularity,
                                                    int tileRegular, int softKeyBankRegular)
        {
            // The layer option is cast to int, so the name holds its number, while the
            // regularities keep their enum names; for example Layer, 2, an option whose value is
            // 1, PerTileStripRegularity, 3 and bank 0 give "Layer 2 LayerOption 1
            // PerTileStripRegularity 3 SoftKeyBank 0".
            return String.Format("{0} {1} LayerOption {2} {3} {4} SoftKeyBank {5}",
                                            layerRegularity,
                                            layerRegular,
                                            (int)layerOption,
                                            tileRegularity,
                                            tileRegular,
                                            softKeyBankRegular);
        }
        public static string GenerateRelatedSoftKeySetName(AssignerRegularity layerRegularity, int layerRegular,
                                                           LayerOption layerOption, AssignerRegularity tileRegularity,
                                                           int tileRegular, string relatedSoftKeySuffix)
        {
            // Same prefix as GenerateSoftKeySetName, but the last field is the suffix exactly as
            // given, with no "SoftKeyBank" word in front of it.
            return String.Format("{0} {1} LayerOption {2} {3} {4} {5}",
                                            layerRegularity,
                                            layerRegular,
                                            (int)layerOption,
                                            tileRegularity,
                                            tileRegular,
                                            relatedSoftKeySuffix);
        }
    }
}
