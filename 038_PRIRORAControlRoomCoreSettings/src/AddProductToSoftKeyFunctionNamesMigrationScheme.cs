/*
 * Builds a fixed lookup that renames legacy soft-key function signatures to new FunctionIds, so
 * that saved mementos in the version range 0 to 2 are re-keyed while UpgradeValue passes their
 * values through unchanged. The constructor builds the dictionary once, through nested loops over
 * layer, layer option, tile, soft-key bank and button, and hands it to the base MigrationScheme.
 * Four string builders produce the matching legacy and new name prefixes. Each prefix gets the
 * same four setting suffixes, so an old key and its new id differ only in prefix, regularity and
 * where the button number sits.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using PRIRORA.ControlRoomCore.Constants;

namespace PRIRORA.ControlRoomCore.Settings
{
    /// <summary>
    /// old: "Layer 1 LayerOption 1 Tile 1 SoftKeyBank 1 Custom Name"
    /// new: "Layering 1 LayerOption 1 Layer 1 SoftKeyBank 1 Custom Name"
    /// </summary>
    public class AddProductToSoftKeyFunctionNamesMigrationScheme : MigrationScheme
    {
        /// <summary>
        /// Returns a fixed identifier that matches the class name.
        /// </summary>
        public override string Name
        {
            get { return "AddProductToSoftKeyFunctionNamesMigrationScheme"; }
        }

        public AddProductToSoftKeyFunctionNamesMigrationScheme()
            : base(CreateMigrationSchemeDictionary())
        {
            // Versions 0 to 2 inclusive are covered here, and ControlRoomSettings creates the
            // Nucleus registry with file version 3.
            LowestMementoVersion = 0;
            HighestMementoVersion = 2;
        }

        /// <summary>
        /// Soft-key entries alone number 3 layers × 7 options × 4 tiles × 5 banks × 8 buttons × 4
        /// suffixes = 13,440. View-key and foot-switch entries are then added once per layer,
        /// option and tile. Dictionary.Add throws ArgumentException on a repeated key, so two
        /// inputs that yield the same legacy signature make the constructor throw.
        /// </summary>
        private static Dictionary<string, FunctionId> CreateMigrationSchemeDictionary()
        {
            var returnDictionary = new Dictionary<string, FunctionId>();

            // string.Format writes enum values by their names, so these two give the words
            // "Layering" and "Layer" that lead the layer and tile numbers in the new names.
            AssignerRegularity productLayeringLayerRegularity = AssignerRegularity.Layering;
            AssignerRegularity layerRegularity = AssignerRegularity.Layer;
            AssignerRegularity softKeyRegularity = AssignerRegularity.SoftKey;
            // Used only on the legacy side of the view-key and foot-switch entries.
            AssignerRegularity globalRegularity = AssignerRegularity.GlobalEuphonixStatus;
            // Only these seven options are enumerated, so settings under any other LayerOption get
            // no mapping from this scheme.
            LayerOption[] layeringOptions = new[] {
                LayerOption.LayerSelect,
                LayerOption.LayerFader,
                LayerOption.LayerPan,
                LayerOption.Pan,
                LayerOption.Send,
                LayerOption.Tools,
                LayerOption.ProQDaw };
            for (int layer = 1; layer <= 3; layer++)
            {
                foreach (LayerOption layerOption in layeringOptions)
                {
                    for (int tile = 1; tile <= 4; tile++)
                    {
                        for (int softKeyBank = 1; softKeyBank <= 5; softKeyBank++)
                        {
                            for (int dawCommandButton = 1; dawCommandButton <= 8; dawCommandButton++)
                            {
                                // The set name does not depend on dawCommandButton; the button
                                // number goes into the FunctionId's first index instead.
                                string legacyName = GenerateLegacySoftKeySetName(
                                    layer,
                                    layerOption,
                                    tile,
                                    softKeyBank);

                                // Example: layer 2, tile 3, bank 4 turns "Layer 2 LayerOption n
                                // Tile 3 SoftKeyBank 4" into "Layering 2 LayerOption n Layer 3
                                // SoftKeyBank 4", with n the option's integer value, so the tile
                                // number becomes the "Layer" number.
                                string newName = GenerateMigrationSoftKeySetName(
                                    productLayeringLayerRegularity,
                                    layer,
                                    layerOption,
                                    layerRegularity,
                                    tile,
                                    softKeyBank);

                                foreach (string suffix in new[] { " Custom Name", " KeyCommand", " FunctionType", " DawCommandFunction" })
                                {
                                    // Old and new ids share the SoftKey regularity and the same
                                    // indexes, with the button first and 0 second, so for soft
                                    // keys only the name changes.
                                    FunctionId legacyFunctionId = new FunctionId(
                                        legacyName + suffix,
                                        softKeyRegularity,
                                        dawCommandButton,
                                        0);

                                    FunctionId newFunctionId = new FunctionId(
                                        newName + suffix,
                                        softKeyRegularity,
                                        dawCommandButton,
                                        0);

                                    // The key is the legacy signature string, because the base
                                    // scheme looks up by signature, and the value is the whole
                                    // replacement id.
                                    returnDictionary.Add(legacyFunctionId.SignatureString(), newFunctionId);

                                }

                            }
                        }

                        // View-key and foot-switch names are built per tile rather than per bank,
                        // for example "Layer 1 LayerOption n Tile 2 ViewKey".
                        string legacyRelatedViewKeyName = GenerateLegacyRelatedSoftKeySetName(
                            layer,
                            layerOption,
                            tile,
                            "ViewKey"
                            );

                        string legacyRelatedFootSwitchName = GenerateLegacyRelatedSoftKeySetName(
                            layer,
                            layerOption,
                            tile,
                            "FootSwitch"
                            );

                        string relatedViewKeyNameNew = GenerateMigrationRelatedSoftKeySetName(
                            productLayeringLayerRegularity,
                            layer,
                            layerOption,
                            layerRegularity,
                            tile,
                            "ViewKey"
                            );

                        string relatedFootSwitchNameNew = GenerateMigrationRelatedSoftKeySetName(
                            productLayeringLayerRegularity,
                            layer,
                            layerOption,
                            layerRegularity,
                            tile,
                            "FootSwitch"
                            );

                        int firstViewKeyNumber = ControlRoomConstants.FirstUf8ViewKeyNumber;
                        int lastViewKeyNumber = ControlRoomConstants.LastUf8ViewKeyNumber;
                        // Both bounds are inclusive, so every view-key number from the first
                        // constant to the last is mapped.
                        for (int buttonNumber = firstViewKeyNumber; buttonNumber <= lastViewKeyNumber; ++buttonNumber)
                        {
                            foreach (string suffix in new[] { " Custom Name", " KeyCommand", " FunctionType", " DawCommandFunction" })
                            {
                                // The legacy id uses the global status regularity with 0 first and
                                // the button second. The new id uses SoftKey with the button first
                                // and 0 second, so the index slot swaps as well as the name.
                                FunctionId legacyRelatedViewKeyFunctionId = new FunctionId(
                                    legacyRelatedViewKeyName + suffix,
                                    globalRegularity,
                                    0,
                                    buttonNumber);

                                FunctionId newRelatedViewKeyFunctionId = new FunctionId(
                                    relatedViewKeyNameNew + suffix,
                                    AssignerRegularity.SoftKey, // SoftKey Regularity represents a key on the surface with a gridded regularity.
                                    buttonNumber,
                                    0);

                                returnDictionary.Add(legacyRelatedViewKeyFunctionId.SignatureString(), newRelatedViewKeyFunctionId);
                            }
                        }

                        int firstFootSwitchNumber = ControlRoomConstants.FirstFootSwitchNumber;
                        int lastFootSwitchNumber = ControlRoomConstants.LastFootSwitchNumber;
                        // Foot switches follow the same pattern as view keys, with their own
                        // inclusive number range.
                        for (int buttonNumber = firstFootSwitchNumber; buttonNumber <= lastFootSwitchNumber; ++buttonNumber)
                        {
                            foreach (string suffix in new[] { " Custom Name", " KeyCommand", " FunctionType", " DawCommandFunction" })
                            {
                                FunctionId legacyRelatedFootSwitchFunctionId = new FunctionId(
                                    legacyRelatedFootSwitchName + suffix,
                                    globalRegularity,
                                    0,
                                    buttonNumber);

                                FunctionId newRelatedFootSwitchFunctionId = new FunctionId(
                                    relatedFootSwitchNameNew + suffix,
                                    AssignerRegularity.SoftKey, // SoftKey Regularity represents a key on the surface with a gridded regularity.
                                    buttonNumber,
                                    0);

                                returnDictionary.Add(legacyRelatedFootSwitchFunctionId.SignatureString(), newRelatedFootSwitchFunctionId);
                            }
                        }
                    }
                }
            }

            return returnDictionary;
        }

        /// <summary>
        /// Writes the layer option as its integer value, not its enum name.
        /// </summary>
        private static string GenerateLegacySoftKeySetName(
            int layerRegular,
            LayerOption layerOption,
            int tileRegular,
            int softKeyBankRegular)
        {
            return (string.Format("Layer {0} LayerOption {1} Tile {2} SoftKeyBank {3}",
                layerRegular,
                (int)layerOption,
                tileRegular,
                softKeyBankRegular));
        }

        /// <summary>
        /// Builds the tile-level name for related keys, with the key kind appended in place of a
        /// bank number.
        /// </summary>
        public static string GenerateLegacyRelatedSoftKeySetName(
            int layerRegular,
            LayerOption layerOption,
            int tileRegular,
            string relatedSoftKeySuffix)
        {
            return (string.Format("Layer {0} LayerOption {1} Tile {2} {3}",
                layerRegular,
                (int)layerOption,
                tileRegular,
                relatedSoftKeySuffix));
        }

        /// <summary>
        /// Enum arguments are formatted by name and the layer option by number, giving "Layering 1
        /// LayerOption n Layer 1 SoftKeyBank 1".
        /// </summary>
        public static string GenerateMigrationSoftKeySetName(
            AssignerRegularity layerRegularity,
            int layerRegular,
            LayerOption layerOption,
            AssignerRegularity tileRegularity,
            int tileRegular,
            int softKeyBankRegular)
        {
            return (string.Format("{0} {1} LayerOption {2} {3} {4} SoftKeyBank {5}",
                layerRegularity,
                layerRegular,
                (int)layerOption,
                tileRegularity,
                tileRegular,
                softKeyBankRegular));
        }

        /// <summary>
        /// The same as the soft-key form, with the key kind such as "ViewKey" in place of the bank.
        /// </summary>
        public static string GenerateMigrationRelatedSoftKeySetName(
            AssignerRegularity layerRegularity,
            int layerRegular,
            LayerOption layerOption,
            AssignerRegularity tileRegularity,
            int tileRegular,
            string relatedSoftKeySuffix)
        {
            return (string.Format("{0} {1} LayerOption {2} {3} {4} {5}",
                layerRegularity,
                layerRegular,
                (int)layerOption,
                tileRegularity,
                tileRegular,
                relatedSoftKeySuffix));
        }

        /// <summary>
        /// Only identities change in this migration: the stored value is copied through as it is,
        /// and success is always reported.
        /// </summary>
        public override bool UpgradeValue(ValueEventArgs oldValue, FunctionId newFuncId, out ValueEventArgs newValue)
        {
            newValue = oldValue;
            return true;
        }
    }
}
