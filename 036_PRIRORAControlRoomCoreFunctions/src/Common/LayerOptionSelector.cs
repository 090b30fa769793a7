/*
 * Chooses which target one device layer follows and publishes the layer option that results. The
 * choices are the enum's default value, the layer's own DAW target, or the control room. A
 * LayeringTargetSelectionFunction holds the chosen target. Its change event and the
 * DawProtocolMapper protocol-change event both recompute two outputs: the option sent through a
 * read-only enum function, and the text sent through a read-only ".Info" string function.
 * LayerOptionChanged is raised only when the option differs. A per-target table of current DAW
 * types drives both the option and the target names.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// Domain class for choosing the what to layer on a layer, which daw, the device at hand or selected daw ...
    /// </summary>
    public class LayerOptionSelector
    {
        private static readonly LayerOptionSelectorDiagCmds s_diagCmds = new LayerOptionSelectorDiagCmds();

        private readonly ReadonlyEnumAssignerFunction<LayerOption> m_layerOptionFunction;
        private readonly LayeringTargetSelectionFunction m_layeringTargetSelectionFunction;
        private readonly ReadonlyStringAssignerFunction m_currentTargetInfoFunction;

        /// <summary>
        /// Holds one entry per DAW target, starting at DawType.None. Protocol changes only update
        /// keys already present, so the key set is fixed after construction.
        /// </summary>
        private readonly Dictionary<LayeringTarget, DawType> m_currentDawTypesForLayeringTargets
            = new Dictionary<LayeringTarget, DawType>();

        public event EventHandler LayerOptionChanged;

        /// <summary>
        /// m_layerOptionFunction must be created first, because
        /// MakeInitialValidLayeringTargetsForInstance reads LayerRegular from it. Throws
        /// InvalidOperationException when layerRegular has no matching DAW target. The instance
        /// subscribes to the process-wide DawProtocolMapper and joins the static diagnostic list,
        /// so both keep a reference to it.
        /// </summary>
        public LayerOptionSelector(string layerOptionFuncName, string layeringTargetFuncName, AssignerRegularity regularity, int layerRegular, FileStorageFileId storageFileId)
        {
            m_layerOptionFunction = new ReadonlyEnumAssignerFunction<LayerOption>(
                layerOptionFuncName,
                regularity, layerRegular);

            m_layeringTargetSelectionFunction = new LayeringTargetSelectionFunction(
                layeringTargetFuncName,
                regularity, layerRegular,
                storageFileId, 
                MakeInitialValidLayeringTargetsForInstance());
            m_layeringTargetSelectionFunction.LayeringTargetChanged += OnLayeringTargetChanged;

            m_currentTargetInfoFunction = new ReadonlyStringAssignerFunction(
                layeringTargetFuncName + ".Info",
                regularity,
                layerRegular,
                0,
                string.Empty,
                new []{ "TINF", "Layer Info"});
            
            // s_diagCmds is static, so every selector joins the one list that the console commands
            // search.
            s_diagCmds.AddSelectorInstance(this);

            Singleton<DawProtocolMapper>.Instance.DawProtocolChanged += DawProtocolMapperOnDawProtocolChanged;

            foreach (var target in LayeringTargetEx.AllDawTargets)
            {
                m_currentDawTypesForLayeringTargets.Add(target, DawType.None);
            }
        }

        /// <summary>
        /// Ignores regulars with no DAW target and targets missing from the table. On a match it
        /// refreshes the option, then the selection list names, then the info text.
        /// </summary>
        private void DawProtocolMapperOnDawProtocolChanged(object sender, DawProtocolChangeEventArgs e)
        {
            var target = LayeringTargetEx.DawTargetFromRegular(e.DawRegular);
            if (target != null && m_currentDawTypesForLayeringTargets.TryGetValue(target.Value, out _))
            {
                m_currentDawTypesForLayeringTargets[target.Value] = e.DawProtocolType;

                UpdateLayerOptionFunction();
                // The selection list shows each DAW target with its DAW type in brackets.
                m_layeringTargetSelectionFunction.SetLayeringTargetNames(GetLayeringTargetInformationStrings(true));
                UpdateLayeringTargetInfoFunction();
            }
        }

        private void OnLayeringTargetChanged(object sender, EventArgs e)
        {
            UpdateLayerOptionFunction();
            UpdateLayeringTargetInfoFunction();
        }

        private void UpdateLayerOptionFunction()
        {
            var curTargetLayerOption = FindLayerOptionFromCurrentLayerTarget(m_layeringTargetSelectionFunction.CurrentEnumValue.EnumValue);
            // Sends and raises LayerOptionChanged only when the option differs from the last
            // displayed one. This includes the first call, when nothing has been displayed yet.
            if (CurLayerOption != curTargetLayerOption || CurLayerOption == null)
            {
                m_layerOptionFunction.SendEnumValueToDisplays(curTargetLayerOption);
                OnLayerOptionChanged();
            }
        }

        private void UpdateLayeringTargetInfoFunction()
        {
            // The info text uses the form with a plain space before the DAW type. Targets without
            // a DAW type get only their description.
            if (GetLayeringTargetInformationStrings(false).TryGetValue(CurTarget, out var info))
            {
                m_currentTargetInfoFunction.SendValue(info);
            }
        }

        private void OnLayerOptionChanged()
        {
            LayerOptionChanged?.Invoke(this, EventArgs.Empty);
        }

        public int LayerRegular => m_layerOptionFunction.Regular;

        public AssignerRegularity LayerRegularity => m_layerOptionFunction.Regularity;

        public LayeringTarget CurTarget => m_layeringTargetSelectionFunction.CurrentEnumValue.EnumValue;

        public LayerOption? CurLayerOption => (m_layerOptionFunction.LastDisplayedValue as EnumValueEventArgs<LayerOption>)?.EnumValue;

        /// <summary>
        /// True when nothing has been displayed yet, or when the displayed option is not DAW-based.
        /// </summary>
        public bool CurOptionIsNonLayerOption 
            => CurLayerOption == null 
            || !CurLayerOption.Value.IsDawBased();

        /// <summary>
        /// Called by the console SetLayer command.
        /// </summary>
        internal void SetNewTarget(LayeringTarget target)
        {
            m_layeringTargetSelectionFunction.SetValue(EnumValueEventArgs<LayeringTarget>.GetEnumValueEventArgs(target), false);
        }

        /// <summary>
        /// Builds a label for every target. Only targets in the DAW-type table get a suffix: in
        /// brackets for the selection list, or after a space for the info text. A null description
        /// becomes "".
        /// </summary>
        private Dictionary<LayeringTarget, string> GetLayeringTargetInformationStrings(bool dawInBrackets)
        {
            var returnStrings = new Dictionary<LayeringTarget, string>();
            foreach (var target in LayeringTargetEx.AllTargets)
            {
                var targetName = target.ToDescription() ?? "";

                if (m_currentDawTypesForLayeringTargets.TryGetValue(target, out var dawName))
                {
                    var dawNameString = dawInBrackets
                        ? " (" + dawName.ToDescription() + ")"
                        : " " + dawName.ToDescription();

                    targetName += dawNameString;
                }

                returnStrings.Add(target, targetName);
            }

            return returnStrings;
        }

        /// <summary>
        /// DAW targets take their option from the stored DAW type, ControlRoom maps directly, and
        /// the default target maps to the default option. Any other target fails an assertion and
        /// still returns the default.
        /// </summary>
        private LayerOption FindLayerOptionFromCurrentLayerTarget(LayeringTarget layeringTarget)
        {
            if (layeringTarget.IsDawTarget())
            {
                return GetLayerOptionFromCurrentLayeringTarget(layeringTarget);
            }
            else if (layeringTarget == LayeringTarget.ControlRoom)
            {
                return LayerOption.ControlRoom;
            }
            else if (layeringTarget == default)
            {
                return default;
            }

            PriroraAssert.Fail("Bad or unknown target for layering: " + layeringTarget.ToString());
            return default;
        }

        private LayerOption GetLayerOptionFromCurrentLayeringTarget(LayeringTarget target)
        {
            if (m_currentDawTypesForLayeringTargets.TryGetValue(target, out var dawType))
            {
                return dawType.GetLayerOptionFromDawType();
            }
            // Reached only for a DAW target that is missing from the table.
            return LayerOption.Off;
        }

        /// <summary>
        /// Always exactly three entries: the default, this layer's own DAW target, and ControlRoom.
        /// For regular 2, that is [default, DAW target for regular 2, ControlRoom].
        /// </summary>
        private LayeringTarget[] MakeInitialValidLayeringTargetsForInstance()
        {
            var dawTarget = LayeringTargetEx.DawTargetFromRegular(LayerRegular);
            if (dawTarget != null)
            {
                return new[] {default, dawTarget.Value, LayeringTarget.ControlRoom};
            }
            throw new InvalidOperationException("Can't get a valid DAW target for this instance.");
        }
    }
}
