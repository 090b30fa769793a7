using PRIRORA.AssignerLib;
using PRIRORA.MeterSlotsLib.LatchedOverloads;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Metering
{
    /// <summary>
    /// Assigner function that clears all latched overloads for a device (AudioFaders, MicAmps, etc.)
    /// </summary>
    public class ClearLatchedOverloadsFunction 
        : DisableableAssignerFunction, IGlobalLatchedOverloadsUpdater
    {
        private LatchedMeterOverloadsManager m_latchedMeterOverloadsManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="functionId"></param>
        public ClearLatchedOverloadsFunction(FunctionId functionId)
            : base(functionId,
                DisplayAs.DisplayAsSwitch,
                LedValueEventArgs.Off,
                InputValidity.InputValid,
                OutputValidity.OutputInvalid,
                DisplayUnits.None,
                LedColourType.NoIndicator)
        {
        }

        /// <summary>
        /// Set the manager before use. Not in constructor for cross-coupling reasons.
        /// </summary>
        /// <param name="latchedMeterOverloadsManager"></param>
        public void RegisterLatchedMeterOverloadsManager(LatchedMeterOverloadsManager latchedMeterOverloadsManager)
        {
            // The manager may be registered only once; a second registration trips the assert.
            PriroraAssert.Assert(m_latchedMeterOverloadsManager == null);
            m_latchedMeterOverloadsManager = latchedMeterOverloadsManager;
        }

        /// <summary>
        /// Method from IGlobalLatchedOverloadsUpdater.
        /// </summary>
        /// <param name="isOverloaded"></param>
        public void UpdateOverloadState(bool isOverloaded)
        {
            // Drives the button light from the global overload state: lit while any latched
            // overload remains.
            SendToDisplays(isOverloaded ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValueEventArgs
                && (switchValueEventArgs.SwitchValue == SwitchEventType.Press ||
                    switchValueEventArgs.SwitchValue == SwitchEventType.RapidClickComplete))
            {
                // Throws if no manager was registered before the first press.
                m_latchedMeterOverloadsManager.ClearAllLatchedOverloads();
            }
        }
    }
}
