/*
 * A control group whose controls added by name are created as NetworkControlId values carrying a
 * fixed control location, unless that location is Unknown. ControlId values passed in directly are
 * stored unchanged.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public class ControlGroupWithDefaultControlLocation : ControlGroup
    {
        private readonly AssignerControlLocation m_defaultControlLocation;

        public ControlGroupWithDefaultControlLocation(ControlGroupId controlGroupId, AssignerControlLocation defaultLocation)
            : base(controlGroupId)
        {
            // Set after the base constructor has already registered the group with GroupManager.
            m_defaultControlLocation = defaultLocation;
        }

        public ControlGroupWithDefaultControlLocation(string name, AssignerRegularity regularity, int regular, int index, AssignerControlLocation defaultLocation)
            : this(new ControlGroupId(name, regularity, regular, index), defaultLocation)
        { }

        /// <summary>
        /// Reached from the base AddControl(string, ...), with regularity, regular and index
        /// already defaulted from the group id.
        /// </summary>
        protected override ControlId GetDefaultControlIdToAdd(string controlName, AssignerRegularity regularity, int regular, int index)
        {
            // With an Unknown (unset) location, plain control ids are made as in the base class.
            return m_defaultControlLocation == AssignerControlLocation.Unknown
                ? base.GetDefaultControlIdToAdd(controlName, regularity, regular, index)
                : new NetworkControlId(controlName, regularity, regular, index, m_defaultControlLocation);
        }
    }
}
