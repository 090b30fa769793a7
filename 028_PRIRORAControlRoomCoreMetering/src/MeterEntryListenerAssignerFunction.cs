using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Abstract class that gives the ability to discovers meter entries for a given meter function.
    /// I.e., hooks into the AssignerLib system and listens for MeterPrepareEventArgs * MeterSourceInfos.
    /// Used by peak hold clear button and latched overload clear button.
    /// </summary>
    public abstract class MeterEntryListenerAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// Possibly fake meter entries.
        /// </summary>
        protected List<MeterEntry> MeterEntries { get; private set; } = new List<MeterEntry>();

        /// <summary>
        /// Every subclass wires itself to the named meter function at construction, so
        /// Assigner.TheAssigner must exist by then.
        /// </summary>
        protected MeterEntryListenerAssignerFunction(FunctionId functionId, string meterFunctionName)
            : base(functionId,
                DisplayAs.DisplayAsSwitch,
                LedValueEventArgs.Off,
                InputValidity.InputValid,
                OutputValidity.OutputInvalid,
                DisplayUnits.None,
                LedColourType.NoIndicator,
                true)
        {
            // automatically register for peak hold updates on audio fader channels (each channel has a meter)
            // The automatic regularity numbers each such control apart, so the assign by id below
            // finds this control and not another listener's.
            AutoEventAssignerControl ctrl = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.PerAutomatic,
                0,
                0);
            ctrl.PrepareChanged += Ctrl_PrepareChanged;

            // The meter function shares this function's regularity, regular and index, so the
            // button follows the same channel as its meter.
            FunctionId meterFuncId = new FunctionId(meterFunctionName, functionId.Regularity, functionId.Regular, functionId.Index);
            Assigner.TheAssigner.AssignById(ctrl.Id, meterFuncId);
        }

        private void Ctrl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            if (e is MeterPrepareEventArgs meterPrepareEventArgs)
            {
                // The list is replaced, not merged, on each prepare; entries from earlier prepares
                // are dropped.
                MeterEntries =
                    meterPrepareEventArgs.SourceInfoList.ConvertAll(
                        (si) => si.MeterEntry);
            }
        }
    }
}
