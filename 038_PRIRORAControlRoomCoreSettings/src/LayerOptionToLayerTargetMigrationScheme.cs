/*
 * Migration scheme that renames the layer option selection of DAW regulars 1 to 3 into the
 * layering target selection under the named studio regularity, keeping each regular. Its version
 * bounds are set to 0 and 1. UpgradeValue turns each stored layer option into a layering target.
 * For DAW-based options it also pushes the matching DAW type to the configured-protocol control,
 * through a DawConfigurationApplier created with the scheme.
 */
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class LayerOptionToLayerTargetMigrationScheme : MigrationScheme
    {
        public LayerOptionToLayerTargetMigrationScheme() : base(CreateMigrationSchemeDictionary())
        {
            LowestMementoVersion = 0;
            HighestMementoVersion = 1;
            // Creating the applier here registers its controls with the assigner as soon as the
            // scheme exists, before any value is upgraded.
            m_configurationApplier = new DawConfigurationApplier();
        }

        private readonly DawConfigurationApplier m_configurationApplier;

        public override string Name => "LayerOptionToLayerTargetMigrationScheme";

        private static Dictionary<string, FunctionId> CreateMigrationSchemeDictionary()
        {
            var dawRegulars = new[] { 1, 2, 3 };
            var migrationScheme = new Dictionary<string, FunctionId>();
            foreach (var daw in dawRegulars)
            {
                var oldFunctionId = new FunctionId("LayerOptionSelection", AssignerRegularity.CrLayeringDaw, daw);
                var newFunctionId = new FunctionId("LayeringTargetSelection", AssignerRegularity.CrNamedStudio, daw);
                // Keys are old signature strings. For regular 2, the old layering-DAW function
                // maps to the named-studio function with regular 2.
                migrationScheme.Add(oldFunctionId.SignatureString(), newFunctionId);
            }
            return migrationScheme;
        }

        public override bool UpgradeValue(ValueEventArgs oldValue, FunctionId newFuncId, out ValueEventArgs newValue)
        {
            // Layer option to layering target conversion.
            newValue = oldValue;
            // Values that are not layer options fail the cast; they are returned unchanged and the
            // method returns false.
            var ev = oldValue as EnumValueEventArgs<LayerOption>;
            if (ev != null)
            {
                // A layer option that is neither None nor DAW-based keeps this default target.
                LayeringTarget layeringTarget = default(LayeringTarget);
                var layerOption = ev.EnumValue;
                var daw = newFuncId.Regular;
                if (layerOption == LayerOption.None)
                {
                    layeringTarget = LayeringTarget.GlobalNone;
                }
                else if (layerOption.IsDawBased())
                {
                    // The DAW target comes from the new function's regular. If that regular has no
                    // DAW target, the default is used, but the DAW type is still applied.
                    layeringTarget = LayeringTargetEx.DawTargetFromRegular(newFuncId.Regular).GetValueOrDefault();
                    SetDawProtocolTypeFromLayerOption(daw, layerOption);
                }
                newValue = EnumValueEventArgs<LayeringTarget>.GetEnumValueEventArgs(layeringTarget);
                return true;
            }
            return false;
        }

        private void SetDawProtocolTypeFromLayerOption(int daw, LayerOption layerOption)
        {
            m_configurationApplier.ApplyNewConfig(daw, layerOption.GetDawTypeForLayerOption());
        }
    }
}
