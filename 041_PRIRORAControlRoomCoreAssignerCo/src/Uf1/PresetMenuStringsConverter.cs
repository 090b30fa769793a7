/*
 * Splits a string list that arrives on one event control across a fixed number of read-only string
 * functions, one per preset menu entry. A list whose length matches the expected count is copied
 * entry by entry. A list of any other length is ignored. Any other kind of event sets every entry
 * to an empty string.
 */
using System.Collections.Generic;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    public class PresetMenuStringsConverter
    {
        readonly int m_expectedMenuStringCount;
        readonly List<ReadonlyStringAssignerFunction> m_menuEntryFunctions =
                                                  new List<ReadonlyStringAssignerFunction>();

        public PresetMenuStringsConverter(AssignerRegularity regularity, int regular, int expectedMenuStringCount)
        {
            m_expectedMenuStringCount = expectedMenuStringCount;

            EventAssignerControl ctrl =
                        new EventAssignerControl("PresetMenuStringsConverter.Ctrl", regularity, regular, 0);

            ctrl.DisplayChanged += Ctrl_DisplayChanged;
            ConverterCtrlId = ctrl.Id;

            // The function names are 1-based but the list is 0-based. For example, a count of 3
            // creates PresetMenuEntry1 to PresetMenuEntry3 at indexes 0 to 2. A count of 0 creates
            // none.
            for(int i = 1; i <= m_expectedMenuStringCount; ++i)
            {
                m_menuEntryFunctions.Add(new ReadonlyStringAssignerFunction(
                                            string.Format("PresetMenuEntry{0}", i),
                                            regularity, regular, 0, string.Empty));
            }
        }

        /// <summary>
        /// Id of the control created in the constructor. The constructor does not bind it to any
        /// function itself.
        /// </summary>
        public ControlId ConverterCtrlId { get; }

		private void Ctrl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if(e is StringListValueEventArgs stringListValue)
            {
                // On a length mismatch nothing is sent, so each entry keeps its previous value
                // rather than being blanked.
                if(stringListValue.StringListValue.Count == m_expectedMenuStringCount)
                {
                    for(int i = 0; i < m_expectedMenuStringCount; ++i)
                    {
                        m_menuEntryFunctions[i].SendValue(stringListValue.StringListValue[i]);
                    }
                }
            }
			else	// In case of other variations like the LgxSimSetupEventArgs string value, this code ensures the "blank" state comes out
			{
				for(int i = 0; i < m_expectedMenuStringCount; ++i)
				{
					m_menuEntryFunctions[i].SendValue(string.Empty);
				}
			}
        }
    }
}
