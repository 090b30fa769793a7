/*
 * Ties the layering target chosen for a layer to the layer option shown for it. The user picks one
 * of three targets: NucleusX only, the DAW target that matches the layer regular, or Pro Tools.
 * When the target changes, or a DAW protocol report changes the DAW type behind a DAW target, the
 * layer option is recomputed. It is then pushed to the read-only display function, copied into a
 * stored function and announced through LayerOptionChanged. The DAW type for each DAW target is
 * kept in a dictionary that also feeds the target names shown to the user. Every instance
 * registers with one shared set of terminal diagnostic commands.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    public class LayerOptionSelector
    {
        /// <summary>
        /// The layer option function must be built first, because
        /// MakeInitialValidLayeringTargetsForInstance reads LayerRegular from it; that method
        /// throws InvalidOperationException when the regular has no DAW target. The DAW dictionary
        /// is filled only at the end, so a protocol change that arrives before the final loop finds
        /// no key and is ignored.
        /// </summary>
        public LayerOptionSelector(string layerOptionFuncName,
                                   string layeringTargetFuncName,
                                   AssignerRegularity regularity,
                                   int layerRegular)
        {
            m_layerOptionFunction
                = new ReadonlyEnumAssignerFunction<LayerOption>(layerOptionFuncName,
                                                               regularity,
                                                               layerRegular,
                                                               0,
                                                               LayerOption.PluginParam);

            // Mirrors the same option into a persisted function whose name has ".SavedValue"
            // appended; like the read-only function, it starts at PluginParam.
            m_savedLayerOptionValueFunction
                = new LayerOptionSelectionFunction(layerOptionFuncName + ".SavedValue",
                                                   layerRegular, 
                                                   0, 
                                                   LayerOption.PluginParam);

            m_layeringTargetSelectionFunction
                = new LayeringTargetSelectionFunction(layeringTargetFuncName,
                                                      regularity,
                                                      layerRegular,
                                                      0,
                                                      LayeringTarget.NucleusXOnly,
                                                      MakeInitialValidLayeringTargetsForInstance());

            m_layeringTargetSelectionFunction.LayeringTargetChanged += OnLayeringTargetChanged;

            // Registers in the shared diagnostic set keyed by layer regular; a second selector
            // with the same regular makes Dictionary.Add throw.
            s_diagCmds.AddSelectorInstance(this);

            // Named per layer, for example LayerOptionSelectorLayer3.DawMap for layer regular 3;
            // its DawProtocolChanged events drive the DAW type updates.
            DawProtocolMapper m_dawProtocolMapper
                = new DawProtocolMapper($@"LayerOptionSelectorLayer{layerRegular}.DawMap");

            m_dawProtocolMapper.DawProtocolChanged += DawProtocolMapperOnDawProtocolChanged;

            foreach (LayeringTarget dawLayeringTarget in LayeringTargetEx.AllDawTargets)
            {
                m_currentDawTypesForDawLayeringTargets.Add(dawLayeringTarget, default(DawType));
            }
        }

        public event EventHandler LayerOptionChanged;

        public int LayerRegular => m_layerOptionFunction.Regular;
        public LayeringTarget CurTarget => m_layeringTargetSelectionFunction.CurrentEnumValue.EnumValue;
        /// <summary>
        /// Null until the read-only function has displayed an enum value; UpdateLayerOptionFunction
        /// treats null as needing an update.
        /// </summary>
        public LayerOption? CurLayerOption => (m_layerOptionFunction.LastDisplayedValue as EnumValueEventArgs<LayerOption>)?.EnumValue;

        /// <summary>
        /// True both when no option has been displayed yet and when the option shown is not DAW
        /// based.
        /// </summary>
        public bool CurOptionIsNonDawLayerOption =>
            CurLayerOption == null || !CurLayerOption.Value.IsDawBased();

        /// <summary>
        /// Used by the diagnostic SetLayer command; the layer option follows once the target
        /// function raises LayeringTargetChanged.
        /// </summary>
        internal void SetNewTarget(LayeringTarget target)
        {
            m_layeringTargetSelectionFunction.SetValue(new EnumValueEventArgs<LayeringTarget>(target));
        }

        /// <summary>
        /// Builds a label for every target from its description, or an empty string if it has none.
        /// For targets in the DAW dictionary, the current DAW type's description is appended in
        /// parentheses.
        /// </summary>
        private Dictionary<LayeringTarget, string> GetLayeringTargetInformationStrings()
        {
            Dictionary<LayeringTarget, string> layeringTargets = new Dictionary<LayeringTarget, string>();

            foreach (LayeringTarget layeringTarget in LayeringTargetEx.AllTargets)
            {
                string layeringTargetString = layeringTarget.ToDescription() ?? System.String.Empty;

                if (m_currentDawTypesForDawLayeringTargets.TryGetValue(layeringTarget, out DawType dawType))
                {
                    layeringTargetString += " (" + dawType.ToDescription() + ")";
                }

                layeringTargets.Add(layeringTarget, layeringTargetString);
            }

            return layeringTargets;
        }

        private void DawProtocolMapperOnDawProtocolChanged(object sender, DawProtocolChangeEventArgs e)
        {
            // Ignores reports whose DAW regular maps to no DAW target, or to a target this
            // selector never added.
            if (LayeringTargetEx.DawTargetFromRegular(e.DawRegular) is LayeringTarget dawTarget && 
                m_currentDawTypesForDawLayeringTargets.ContainsKey(dawTarget))
            {
                m_currentDawTypesForDawLayeringTargets[dawTarget] = e.DawProtocolType;

                // It is possible the CurrentLayerOption is invalid because it is not, for example, DawType.Pro38MC.
                // Make sure we update that.
                UpdateLayerOptionFunction();

                // The labels are rebuilt after the option update so that the target list shows the
                // new DAW type.
                m_layeringTargetSelectionFunction.SetLayeringTargetNames(GetLayeringTargetInformationStrings());
            }
        }

        private void OnLayeringTargetChanged(object sender, EventArgs e)
        {
            UpdateLayerOptionFunction();
        }

        /// <summary>
        /// Pushes a value only when the derived option differs from the displayed one, or when
        /// nothing has been displayed yet. For example, switching from NucleusXOnly to ProTools
        /// changes PluginParam to ProTools and fires the event, while selecting the same target
        /// again does nothing.
        /// </summary>
        private void UpdateLayerOptionFunction()
        {
            LayerOption layerOption = FindLayerOptionFromCurrentLayerTarget(m_layeringTargetSelectionFunction.CurrentEnumValue.EnumValue);

            if (CurLayerOption != layerOption || CurLayerOption == null)
            {
                m_layerOptionFunction.SendEnumValueToDisplays(layerOption);
                // Copies the value that was just displayed so that the stored function keeps the
                // chosen option too.
                m_savedLayerOptionValueFunction.SetValue(m_layerOptionFunction.LastDisplayedValue);
                OnLayerOptionChanged();
            }
        }

        private void OnLayerOptionChanged()
        {
            LayerOptionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// DAW targets take their option from the tracked DAW type, ProTools maps to ProTools, and
        /// NucleusXOnly maps to PluginParam; any other target asserts and falls back to
        /// PluginParam.
        /// </summary>
        private LayerOption FindLayerOptionFromCurrentLayerTarget(LayeringTarget layeringTarget)
        {
            if (layeringTarget.IsDawTarget())
            {
                return GetLayerOptionFromCurrentDawLayeringTarget(layeringTarget);
            }
            else if (layeringTarget == LayeringTarget.ProTools)
            {
                return LayerOption.ProTools;
            }
            else if (layeringTarget == LayeringTarget.NucleusXOnly)
            {
                return LayerOption.PluginParam;
            }

            PriroraAssert.Fail("Bad or unknown target for layering: " + layeringTarget);
            return LayerOption.PluginParam;
        }

        /// <summary>
        /// A DAW target that was never recorded in the dictionary also falls back to PluginParam.
        /// </summary>
        private LayerOption GetLayerOptionFromCurrentDawLayeringTarget(LayeringTarget target)
        {
            if (m_currentDawTypesForDawLayeringTargets.TryGetValue(target, out DawType dawType))
            {
                return DawTypeEx.GetLayerOptionFromDawType(dawType);
            }
            else
            {
                return LayerOption.PluginParam;
            }
        }

        /// <summary>
        /// Offers exactly three targets, in this order: NucleusX only, this layer's DAW target,
        /// then Pro Tools.
        /// </summary>
        private LayeringTarget[] MakeInitialValidLayeringTargetsForInstance()
        {
            LayeringTarget? dawTarget = LayeringTargetEx.DawTargetFromRegular(LayerRegular);

            if (dawTarget != null)
            {
                return new[]
                       {
                           LayeringTarget.NucleusXOnly,
                           dawTarget.Value,
                           LayeringTarget.ProTools
                       };
            }
            else
            {
                throw new InvalidOperationException("Can't get a valid DAW target for this instance.");
            }
        }

        private readonly ReadonlyEnumAssignerFunction<LayerOption> m_layerOptionFunction;
        private readonly LayeringTargetSelectionFunction m_layeringTargetSelectionFunction;
        private readonly LayerOptionSelectionFunction m_savedLayerOptionValueFunction;
        /// <summary>
        /// Maps each DAW target to the DAW type last reported for it, starting at default(DawType).
        /// </summary>
        private readonly Dictionary<LayeringTarget, DawType> m_currentDawTypesForDawLayeringTargets = new Dictionary<LayeringTarget, DawType>();

        /// <summary>
        /// One diagnostics instance is shared by all selectors, so its terminal commands are
        /// registered only once.
        /// </summary>
        private static readonly LayerOptionSelectorDiagCmds s_diagCmds = new LayerOptionSelectorDiagCmds();
    }
}
