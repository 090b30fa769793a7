/*
 * Builds soft key set names from a layer, the LayerOption's numeric value and a tile. For example,
 * layer 1, an option with value 2, tile 3 and bank 0 give "Layer 1 LayerOption 2 Tile 3
 * SoftKeyBank 0".
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    public static class NucleusXGroupHelper
    {
        public static string GenerateSoftKeySetName(int layerRegular, LayerOption layerOption, int tileRegular,
            int softKeyBankRegular)
        {
            return $"Layer {layerRegular} LayerOption {(int) layerOption} Tile {tileRegular} SoftKeyBank {softKeyBankRegular}";
        }

        public static string GenerateRelatedSoftKeySetName(int layerRegular, LayerOption layerOption, int tileRegular,
            string relatedSoftKeySuffix)
        {
            return $"Layer {layerRegular} LayerOption {(int) layerOption} Tile {tileRegular} {relatedSoftKeySuffix}";
        }
    }
}
