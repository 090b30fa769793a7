/*
 * Wraps an assignable function whose controls edit a list of IP settings: the base is built with a
 * FunctionId from the four identity values, a settings-list edit-box display, and valid input and
 * output. Input that is an IpSettingsValueEventArgs goes to the optional callback, and SendValue
 * pushes a whole list back out to the displays.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class AdapterSettingsConfigurationListAssignerFunction : AssignerFunction
    {
        readonly Action<IpSettingsValueEventArgs> m_assignerAction;

        public AdapterSettingsConfigurationListAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IpSettingsListValueEventArgs initialValue = null,
            string[] legends = null,
            Action<IpSettingsValueEventArgs> newAction = null)
            : base(
            new FunctionId(name, regularity, regular, index),
            DisplayAs.AdapterSettingsListEditBox,
            initialValue,
            InputValidity.Valid,
            OutputValidity.Valid,
            DisplayUnits.IntegerUnits,
            default(LedColourType),
            true)
        {
            m_assignerAction = newAction;
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Input of any other type, or null, fails the cast and is dropped silently; with no
            // callback supplied, even matching input is ignored.
            IpSettingsValueEventArgs args = e as IpSettingsValueEventArgs;
            if (args != null)
            {
                m_assignerAction?.Invoke( args);
            }
        }

        public void SendValue(List<IpSettingsValueEventArgs> newList)
        {
            SendToDisplays(new IpSettingsListValueEventArgs(newList));
        }
    }

}
