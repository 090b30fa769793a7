/*
 * Builds and indexes the function groups of the UF config hierarchy: layer, layer header, layer
 * option, header option, tile, soft-key bank and MIDI CC bank. Each group's id is a
 * FunctionGroupId whose name is formatted from m_storageName and the given regulars, always with
 * AssignerRegularity.PowerOf3. Create methods build the id, make the group and store it under its
 * Id, replacing any earlier group with that key. TryGet methods rebuild the same id and look it
 * up, so a lookup finds only a group created with the same arguments in the same store. This holds
 * provided FunctionGroupId treats ids of equal name and regularity as equal keys.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public class UfGuiFunctionGroupStore
    {
        /// <summary>
        /// Leads every id name, so stores with different names give distinct ids for the same
        /// regulars.
        /// </summary>
        private readonly string m_storageName;
        private readonly Dictionary<FunctionGroupId, FunctionGroup> m_ufGuiFunctionGroups = new Dictionary<FunctionGroupId, FunctionGroup>();

        /// <summary>
        /// storageName is used only as the id prefix; nothing else in the store depends on it.
        /// </summary>
        public UfGuiFunctionGroupStore(string storageName)
        {
            m_storageName = storageName;
        }

        /// <summary>
        /// Example: storage name "Main" and layer 2 give the id name "Main Layer 2 Header Config
        /// Function Group".
        /// </summary>
        public FunctionGroup CreateAndStoreLayerHeaderFunctionGroup(int layerRegular)
        {
            return CreateAndStoreFunctionGroup(BuildLayerHeaderConfigFunctionGroupId(layerRegular));
        }

        public FunctionGroup CreateAndStoreLayerHeaderLayerOptionFunctionGroup(int layerRegular, LayerOption layerOption)
        {
            return CreateAndStoreFunctionGroup(BuildLayerHeaderLayerOptionConfigFunctionGroupId(layerRegular, layerOption));
        }

        /// <summary>
        /// This id differs from the header id only by the missing word Header, so the layer group
        /// and layer-header group for one layer never share a key.
        /// </summary>
        public FunctionGroup CreateAndStoreLayerFunctionGroup(int layerRegular)
        {
            return CreateAndStoreFunctionGroup(BuildLayerConfigFunctionGroupId(layerRegular));
        }

        public FunctionGroup CreateAndStoreLayerOptionFunctionGroup(int layerRegular, LayerOption layerOption)
        {
            return CreateAndStoreFunctionGroup(BuildLayerOptionConfigFunctionGroupId(layerRegular, layerOption));
        }

        public FunctionGroup CreateAndStoreTileFunctionGroup(int layerRegular, LayerOption layerOption, int tileRegular)
        {
            return CreateAndStoreFunctionGroup(BuildTileConfigFunctionGroupId(layerRegular, layerOption, tileRegular));
        }

        /// <summary>
        /// Keyed by layer, option, tile and bank together, so each tile has its own set of banks
        /// for each layer option.
        /// </summary>
        public FunctionGroup CreateAndStoreSoftKeyBankFunctionGroup(int layerRegular, LayerOption layerOption, int tileRegular, int softKeyBankRegular)
        {
            return CreateAndStoreFunctionGroup(BuildSoftKeyBankConfigFunctionGroupId(layerRegular, layerOption, tileRegular, softKeyBankRegular));
        }

        /// <summary>
        /// Unlike soft-key banks, MIDI CC bank groups are keyed by layer and bank only, and they
        /// are created as SoftKeyFunctionGroup.
        /// </summary>
        public SoftKeyFunctionGroup CreateAndStoreMidiCcBankSoftKeyFunctionGroup(int layerRegular, int midiCcBankRegular)
        {
            return CreateAndStoreSoftKeyFunctionGroup(BuildMidiCcBankConfigFunctionGroupId(layerRegular, midiCcBankRegular));
        }

        /// <summary>
        /// Returns the stored SoftKeyFunctionGroup typed as FunctionGroup.
        /// </summary>
        public bool TryGetMidiCcBankSoftKeyFunctionGroup(int layerRegular, int midiCcBankRegular, out FunctionGroup midiCcBankFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildMidiCcBankConfigFunctionGroupId(layerRegular, midiCcBankRegular), out midiCcBankFunctionGroup);
        }

        public bool TryGetLayerHeaderFunctionGroup(int layerRegular, out FunctionGroup layerHeaderFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildLayerHeaderConfigFunctionGroupId(layerRegular), out layerHeaderFunctionGroup);
        }

        public bool TryGetLayerHeaderLayerOptionFunctionGroup(int layerRegular, LayerOption layerOption, out FunctionGroup layerHeaderLayerOptionFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildLayerHeaderLayerOptionConfigFunctionGroupId(layerRegular, layerOption), out layerHeaderLayerOptionFunctionGroup);
        }

        public bool TryGetLayerFunctionGroup(int layerRegular, out FunctionGroup layerFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildLayerConfigFunctionGroupId(layerRegular), out layerFunctionGroup);
        }

        public bool TryGetLayerOptionFunctionGroup(int layerRegular, LayerOption layerOption, out FunctionGroup layerOptionFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildLayerOptionConfigFunctionGroupId(layerRegular, layerOption), out layerOptionFunctionGroup);
        }

        public bool TryGetTileFunctionGroup(int layerRegular, LayerOption layerOption, int tileRegular, out FunctionGroup tileFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildTileConfigFunctionGroupId(layerRegular, layerOption, tileRegular), out tileFunctionGroup);
        }

        public bool TryGetSoftKeyBankFunctionGroup(int layerRegular, LayerOption layerOption, int tileRegular, int softKeyBankRegular, out FunctionGroup softKeyBankFunctionGroup)
        {
            return m_ufGuiFunctionGroups.TryGetValue(BuildSoftKeyBankConfigFunctionGroupId(layerRegular, layerOption, tileRegular, softKeyBankRegular), out softKeyBankFunctionGroup);
        }

        private FunctionGroupId BuildLayerHeaderConfigFunctionGroupId(int layerRegular)
        {
            return new FunctionGroupId(string.Format("{0} Layer {1} Header Config Function Group", m_storageName, layerRegular), AssignerRegularity.PowerOf3);
        }

        private FunctionGroupId BuildLayerHeaderLayerOptionConfigFunctionGroupId(int layerRegular, LayerOption layerOption)
        {
            // The option is cast to int, so its numeric value, not its name, goes into the id. An
            // option with value 3 gives "... LayerOption 3 Header Config Function Group".
            return new FunctionGroupId(string.Format("{0} Layer {1} LayerOption {2} Header Config Function Group", m_storageName, layerRegular, (int) layerOption), AssignerRegularity.PowerOf3);
        }

        private FunctionGroupId BuildLayerConfigFunctionGroupId(int layerRegular)
        {
            return new FunctionGroupId(string.Format("{0} Layer {1} Config Function Group", m_storageName, layerRegular), AssignerRegularity.PowerOf3);
        }

        private FunctionGroupId BuildLayerOptionConfigFunctionGroupId(int layerRegular, LayerOption layerOption)
        {
            return new FunctionGroupId(string.Format("{0} Layer {1} LayerOption {2} Config Function Group", m_storageName, layerRegular, (int) layerOption), AssignerRegularity.PowerOf3);
        }

        private FunctionGroupId BuildTileConfigFunctionGroupId(int layerRegular, LayerOption layerOption, int tileRegular)
        {
            return new FunctionGroupId(string.Format("{0} Layer {1} LayerOption {2} Tile {3} Config Function Group", m_storageName, layerRegular, (int) layerOption, tileRegular), AssignerRegularity.PowerOf3);
        }

        private FunctionGroupId BuildMidiCcBankConfigFunctionGroupId(int layerRegular, int midiCcBankRegular)
        {
            // The fixed word MidiCc and the absence of a tile keep these ids apart from soft-key
            // bank ids.
            return new FunctionGroupId(string.Format("{0} Layer {1} MidiCc MidiCcBank {2} Config Function Group", m_storageName, layerRegular, midiCcBankRegular), AssignerRegularity.PowerOf3);
        }

        private FunctionGroupId BuildSoftKeyBankConfigFunctionGroupId(int layerRegular, LayerOption layerOption, int tileRegular, int softKeyBankRegular)
        {
            // Example: storage "Main", layer 1, option value 2, tile 0 and bank 3 give "Main Layer
            // 1 LayerOption 2 Tile 0 SoftKeyBank 3 Config Function Group".
            return new FunctionGroupId(string.Format("{0} Layer {1} LayerOption {2} Tile {3} SoftKeyBank {4} Config Function Group", m_storageName, layerRegular, (int) layerOption, tileRegular, softKeyBankRegular), AssignerRegularity.PowerOf3);
        }

        private SoftKeyFunctionGroup CreateAndStoreSoftKeyFunctionGroup(FunctionGroupId functionGroupId)
        {
            var group = new SoftKeyFunctionGroup(functionGroupId);
            // The key is the group's own Id and the indexer overwrites, so creating the same group
            // twice leaves only the newer one stored.
            m_ufGuiFunctionGroups[group.Id] = group;
            return group;
        }

        private FunctionGroup CreateAndStoreFunctionGroup(FunctionGroupId functionGroupId)
        {
            var group = new FunctionGroup(functionGroupId);
            m_ufGuiFunctionGroups[group.Id] = group;
            return group;
        }
    }
}
