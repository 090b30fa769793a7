/*
 * Migrates saved layer option values for every DawLayer regular into a layering target value and a
 * copy under a saved value signature, and applies a DAW protocol configuration for DAW based
 * options. The constructor maps each old option signature to its new target and saved value
 * function ids. The map's keys become the obsolete signatures and its values the expected new
 * ones, for memento versions 0 to 2. MigrateData looks up each orphaned value in that map and
 * emits two signature and value pairs per match.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ControlRoomCore.Settings.Functions;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    /// <summary>
    /// Functions migration scheme which moves data saved via the layer option functions to the corresponding layering target functions,
    /// and applies the DAW protocol configuration that matches each DAW based layer option.
    /// </summary>
    public class LayerOptionToLayerTargetScheme : MigrationScheme
    {
        private class TargetAndOptionSavedValueFunctionIds
        {
            public FunctionId TargetFnId { get; set; }
            public FunctionId OptionSavedValueFnId { get; set; }
        }

        public override string Name => "LayerOptionToLayerTargetScheme";

        private const AssignerRegularity DawLayerRegularity = AssignerRegularity.DawLayer;

        /// <summary>
        /// Keyed by signature string, so orphaned memento entries, which arrive keyed by string,
        /// can be matched by direct lookup.
        /// </summary>
        private readonly Dictionary<string, TargetAndOptionSavedValueFunctionIds> m_optionsToTargets = new Dictionary<string, TargetAndOptionSavedValueFunctionIds>();
        private readonly DawConfigurationApplier m_configurationApplier;

        public LayerOptionToLayerTargetScheme()
        {
            foreach (var regular in AssignerRegularityHelper.AllRegulars(DawLayerRegularity))
            {
                var fid = new FunctionId("LayerOptionSelection", DawLayerRegularity, regular, 0);
                var targetFid = new FunctionId("LayeringTargetSelection", DawLayerRegularity, regular, 0);
                var savedFid = new FunctionId("LayerOptionSelection.SavedValue", DawLayerRegularity, regular, 0);

                // Dictionary.Add throws if two regulars produce the same option signature.
                m_optionsToTargets.Add(fid.SignatureString(), new TargetAndOptionSavedValueFunctionIds()
                {
                    TargetFnId = targetFid,
                    OptionSavedValueFnId = savedFid,
                });
            }

            ObsoleteMementoDataSignatures = m_optionsToTargets.Keys.ToList();
            var expectedTargettedFnSignatures = m_optionsToTargets.Values.Select(i => i.TargetFnId.SignatureString()).ToList();
            expectedTargettedFnSignatures.AddRange(
                m_optionsToTargets.Values.Select(i => i.OptionSavedValueFnId.SignatureString()).ToList());
            ExpectedNewFunctionSignatures = expectedTargettedFnSignatures;

            LowestMementoVersion = 0;
            HighestMementoVersion = 2;

            m_configurationApplier = new DawConfigurationApplier();
        }

        public override List<SignatureAndValue> MigrateData(Dictionary<string, ValueEventArgs> orphanMementoSignaturesAndVals, IReadOnlyList<string> unassignedFunctionSignatures)
        {
            var migratedData = new List<SignatureAndValue>();
            foreach (var orphanEvent in orphanMementoSignaturesAndVals)
            {
                // Entries whose signature is not in the map are skipped without any trace.
                if (m_optionsToTargets.TryGetValue(orphanEvent.Key, out var fnIds))
                {
                    if (orphanEvent.Value is EnumValueEventArgs<LayerOption> layerOptionEvent)
                    {
                        LayeringTarget daw = LayeringTarget.None;
                        LayerOption option = layerOptionEvent.EnumValue;
                        // The saved value and target ids were built from the same loop regular, so
                        // either id supplies it.
                        int regular = fnIds.OptionSavedValueFnId.Regular;
                        // InCurrentZone maps to UniversalDaw with no protocol change. A DAW based
                        // option maps to the DAW for this regular and reconfigures that regular.
                        // Any other option stays None.
                        if (option == LayerOption.InCurrentZone)
                        {
                            daw = LayeringTarget.UniversalDaw;
                        }
                        else if (option.IsDawBased())
                        {
                            // When the regular has no DAW target, the default LayeringTarget value
                            // is used instead.
                            daw = LayeringTargetEx.DawTargetFromRegular(fnIds.TargetFnId.Regular) ?? default;

                            SetDawProtocolTypeFromLayerOption(regular, option);
                        }

                        migratedData.Add(new SignatureAndValue(fnIds.TargetFnId.SignatureString(), new EnumValueEventArgs<LayeringTarget>(daw)));
                        // The original option event is kept under the saved value signature, so
                        // the old choice survives alongside the new target.
                        migratedData.Add(new SignatureAndValue(fnIds.OptionSavedValueFnId.SignatureString(), layerOptionEvent));
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, $"Bad function value type {orphanEvent.Value.GetType()} for {orphanEvent.Key}");
                    }
                }
            }

            return migratedData;
        }

        /// <summary>
        /// The parameter named daw receives the DawLayer regular, which is passed to the applier
        /// with the DAW type derived from the option.
        /// </summary>
        private void SetDawProtocolTypeFromLayerOption(int daw, LayerOption layerOption)
        {
            m_configurationApplier.ApplyNewConfig(daw, layerOption.GetDawTypeForLayerOption());
        }
    }
}
