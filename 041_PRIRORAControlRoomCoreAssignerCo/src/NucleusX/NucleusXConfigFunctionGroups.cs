/*
 * Holds a process-wide registry of config function groups, keyed by FunctionGroupId. Each Set
 * method stores a group under its own Id. Each TryGet method rebuilds an Id from layer, layer
 * option, tile and soft key bank numbers and looks it up. A TryGet returns true only when a group
 * was stored under an Id equal to the one the matching private Build method produces. All six
 * kinds share one dictionary.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AssignerConfig.NucleusX
{
    public static class NucleusXConfigFunctionGroups
    {
        /// <summary>
        /// This single static map serves every layer and every kind of group. Every Build method
        /// uses the same regularity with 0 and 0, so keys differ only by their name text.
        /// </summary>
        static readonly Dictionary<FunctionGroupId, FunctionGroup> s_nucleusXConfigGroups = new Dictionary<FunctionGroupId, FunctionGroup>();

        public static void SetLayerHeaderFunctionGroup(FunctionGroup layerHeaderFunctionGroup)
        {
            // Indexer assignment replaces any group already stored under the same Id rather than
            // throwing. A null argument throws NullReferenceException when its Id is read.
            s_nucleusXConfigGroups[layerHeaderFunctionGroup.Id] = layerHeaderFunctionGroup;
        }

        public static void SetLayerHeaderLayerOptionFunctionGroup(FunctionGroup layerHeaderLayerOptionFunctionGroup)
        {
            s_nucleusXConfigGroups[layerHeaderLayerOptionFunctionGroup.Id] = layerHeaderLayerOptionFunctionGroup;
        }

        public static void SetLayerFunctionGroup(FunctionGroup layerFunctionGroup)
        {
            s_nucleusXConfigGroups[layerFunctionGroup.Id] = layerFunctionGroup;
        }

        public static void SetLayerOptionFunctionGroup(FunctionGroup layerOptionFunctionGroup)
        {
            s_nucleusXConfigGroups[layerOptionFunctionGroup.Id] = layerOptionFunctionGroup;
        }

        public static void SetTileFunctionGroup(FunctionGroup tileFunctionGroup)
        {
            s_nucleusXConfigGroups[tileFunctionGroup.Id] = tileFunctionGroup;
        }

        public static void SetSoftKeyBankFunctionGroup(FunctionGroup softKeyBankFunctionGroup)
        {
            s_nucleusXConfigGroups[softKeyBankFunctionGroup.Id] = softKeyBankFunctionGroup;
        }

        /// <summary>
        /// On a miss, TryGetValue returns false and sets the out parameter to null.
        /// </summary>
        public static bool TryGetLayerHeaderFunctionGroup(int layerRegular, out FunctionGroup layerHeaderFunctionGroup)
        {
            return s_nucleusXConfigGroups.TryGetValue(BuildLayerHeaderConfigFunctionGroupId(layerRegular), out layerHeaderFunctionGroup);
        }

        public static bool TryGetLayerHeaderLayerOptionFunctionGroup(int layerRegular, LayerOption layerOption, out FunctionGroup layerHeaderLayerOptionFunctionGroup)
        {
            return s_nucleusXConfigGroups.TryGetValue(BuildLayerHeaderLayerOptionConfigFunctionGroupId(layerRegular, layerOption), out layerHeaderLayerOptionFunctionGroup);
        }

        public static bool TryGetLayerFunctionGroup(int layerRegular, out FunctionGroup layerFunctionGroup)
        {
            return s_nucleusXConfigGroups.TryGetValue(BuildLayerConfigFunctionGroupId(layerRegular), out layerFunctionGroup);
        }

        public static bool TryGetLayerOptionFunctionGroup(int layerRegular, LayerOption layerOption, out FunctionGroup layerOptionFunctionGroup)
        {
            return s_nucleusXConfigGroups.TryGetValue(BuildLayerOptionConfigFunctionGroupId(layerRegular, layerOption), out layerOptionFunctionGroup);
        }

        public static bool TryGetTileFunctionGroup(int layerRegular, LayerOption layerOption, int tileRegular, out FunctionGroup tileFunctionGroup)
        {
            return s_nucleusXConfigGroups.TryGetValue(BuildTileConfigFunctionGroupId(layerRegular, layerOption, tileRegular), out tileFunctionGroup);
        }

        /// <summary>
        /// The key combines four numbers. A soft key bank group is found only if it was stored with
        /// an Id built from exactly the same layer, option, tile and bank.
        /// </summary>
        public static bool TryGetSoftKeyBankFunctionGroup(int layerRegular, LayerOption layerOption, int tileRegular, int softKeyBankRegular, out FunctionGroup softKeyBankFunctionGroup)
        {
            return s_nucleusXConfigGroups.TryGetValue(BuildSoftKeyBankConfigFunctionGroupId(layerRegular, layerOption, tileRegular, softKeyBankRegular), out softKeyBankFunctionGroup);
        }

        /// <summary>
        /// For example, layerRegular 3 gives "Layer 3 Header Config Function Group".
        /// </summary>
        static FunctionGroupId BuildLayerHeaderConfigFunctionGroupId(int layerRegular)
        {
            return new FunctionGroupId($"Layer {layerRegular} Header Config Function Group", AssignerRegularity.UniqueLayerHeaderAssignerRegular, 0, 0);
        }

        static FunctionGroupId BuildLayerHeaderLayerOptionConfigFunctionGroupId(int layerRegular, LayerOption layerOption)
        {
            // The layer option is cast to int, so the key holds its numeric value rather than the
            // enum member name.
            return new FunctionGroupId($"Layer {layerRegular} LayerOption {(int)layerOption} Header Config Function Group", AssignerRegularity.UniqueLayerHeaderAssignerRegular, 0, 0);
        }

        static FunctionGroupId BuildLayerConfigFunctionGroupId(int layerRegular)
        {
            // This name lacks the word "Header", which keeps layer groups apart from layer header
            // groups for the same layer.
            return new FunctionGroupId($"Layer {layerRegular} Config Function Group", AssignerRegularity.UniqueLayerHeaderAssignerRegular, 0, 0);
        }

        static FunctionGroupId BuildLayerOptionConfigFunctionGroupId(int layerRegular, LayerOption layerOption)
        {
            return new FunctionGroupId($"Layer {layerRegular} LayerOption {(int)layerOption} Config Function Group", AssignerRegularity.UniqueLayerHeaderAssignerRegular, 0, 0);
        }

        static FunctionGroupId BuildTileConfigFunctionGroupId(int layerRegular, LayerOption layerOption, int tileRegular)
        {
            // For example, layer 2, an option whose value is 1, and tile 5 give "Layer 2
            // LayerOption 1 Tile 5 Config Function Group".
            return new FunctionGroupId($"Layer {layerRegular} LayerOption {(int)layerOption} Tile {tileRegular} Config Function Group", AssignerRegularity.UniqueLayerHeaderAssignerRegular, 0, 0);
        }

        static FunctionGroupId BuildSoftKeyBankConfigFunctionGroupId(int layerRegular, LayerOption layerOption, int tileRegular, int softKeyBankRegular)
        {
            // For example, bank 4 on the same layer, option and tile appends "SoftKeyBank 4"
            // before "Config Function Group".
            return new FunctionGroupId($"Layer {layerRegular} LayerOption {(int)layerOption} Tile {tileRegular} SoftKeyBank {softKeyBankRegular} Config Function Group", AssignerRegularity.UniqueLayerHeaderAssignerRegular, 0, 0);
        }
    }
}
