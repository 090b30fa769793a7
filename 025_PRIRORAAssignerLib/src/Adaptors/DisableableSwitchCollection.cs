using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Allows a collection of Disableable switches to turn wrap functions to make them disableable.
    /// Only the first _numEnabled_ disableable switches will be enabled (the rest will be turned off but will remain showing)
    /// The _numEnabled_ is set from a EventAssignerControl / FunctionId number pair which can be over-ridden if needed.
    /// </summary>
    public class DisableableSwitchCollection
    {
        private readonly DisableableSwitch[] m_disableableSwitches;

        public DisableableSwitchCollection(IEnumerable<FunctionId> switchFunctionIds, EventAssignerControl numEnabledCtrl = null, FunctionId numEnabledFnId = null, string wrappedSwitchFnNameSuffix = ".Disableable")
        {
            m_disableableSwitches = MakeDisableableSwitches(switchFunctionIds, wrappedSwitchFnNameSuffix);

            // Every switch starts disabled, so nothing is usable until a count arrives from the
            // control.
            SetNumEnabledSwitches(0);

            // With no control supplied, an automatic control is used, so the collection still
            // builds. If no function id is given either, it is never assigned and all switches
            // stay disabled.
            numEnabledCtrl = numEnabledCtrl ?? new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic, 0, 0);
            numEnabledCtrl.DisplayChanged += OnNumEnabledCtrlDisplayed;
            if (numEnabledFnId != null)
            {
                Assigner.TheAssigner.AssignById(numEnabledCtrl, numEnabledFnId);
            }
        }

        private DisableableSwitch[] MakeDisableableSwitches(IEnumerable<FunctionId> switchFunctionIds, string wrappedSwitchFnNameSuffix)
        {
            return switchFunctionIds.Select(id => new DisableableSwitch(id, id.Name + wrappedSwitchFnNameSuffix)).ToArray();
        }

        private void OnNumEnabledCtrlDisplayed(object sender, ValueEventArgs e)
        {
            // Display values of any other type are ignored, which leaves the current count in
            // place.
            if (e is IntValueEventArgs ievea)
            {
                SetNumEnabledSwitches(ievea.IntValue);
            }
        }

        private void SetNumEnabledSwitches(int numEnabled)
        {
            for (int i = 0; i < m_disableableSwitches.Length; i++)
            {
                // Switches are enabled in order, so a count of 2 enables indexes 0 and 1 and
                // disables the rest. A count of zero or less disables all of them, and a count
                // above the length enables all of them.
                m_disableableSwitches[i].SetAdaptorFunctionDisable(i >= numEnabled);
            }
        }
    }
}
