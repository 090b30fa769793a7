/*
 * Wraps a switch-driven bool so the rest of the program can react when handshaking with the DAW is
 * turned off or on. Whenever the base class calls UpdateHardware, the DisableHandshakingChanged
 * event fires, and listeners read IsHandshakingDisabled for the new state.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.McuAdvanced
{
    /// <summary>
    /// Switch function that allows the handshaking with the DAW to be disabled.
    /// </summary>
    public class DisableHandshakingFunction : BoolGenericFunction
    {
        public DisableHandshakingFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, LayerOption layerOption, BoolValueEventArgs initValue)
            : base(initValue, false)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
            // The input is marked valid from construction onward.
            GenericAssignerFunction.SetInputValidity(InputValidity.Valid, true);
            LayerOption = layerOption;
        }

        protected override void UpdateHardware()
        {
            // Subscribers get no value in the event, so they must read IsHandshakingDisabled.
            DisableHandshakingChanged?.Invoke(this, EventArgs.Empty);
        }

        public LayerOption LayerOption { get; }

        public event EventHandler DisableHandshakingChanged;

        /// <summary>
        /// True means handshaking is disabled.
        /// </summary>
        public bool IsHandshakingDisabled => CurrentBoolValue.BoolValue;
    }
}
