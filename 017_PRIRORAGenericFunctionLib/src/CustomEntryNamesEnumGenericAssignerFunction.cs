/*
 * Enum assigner function that carries a dictionary of display names for enum entries into its
 * prepare data. The names are set at construction or through SetCustomEntryNames, which re-runs
 * preparation. CollatePrepareData creates a CustomEntryNamesEnumPrepareEventArgs on first use and
 * copies the current dictionary into it before the base collates the rest.
 */
using System.Collections.Generic;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class CustomEntryNamesEnumGenericAssignerFunction<TEnum> : EnumGenericAssignerFunction<TEnum>
        where TEnum : struct
    {
        /// <summary>
        /// Can be null when no names were given; it is handed on as is.
        /// </summary>
        private Dictionary<TEnum, string> m_customEntryNames;

        public CustomEntryNamesEnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.EnumList, Dictionary<TEnum, string> customEntryNames = null)
            : base(functionId, legends, genFunc, displayAs)
        {
            m_customEntryNames = customEntryNames;
        }

        public CustomEntryNamesEnumGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.EnumList, Dictionary<TEnum, string> customEntryNames = null)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs, customEntryNames)
        {
        }

        public void SetCustomEntryNames(Dictionary<TEnum, string> customEntryNames)
        {
            m_customEntryNames = customEntryNames;
            // Without re-preparing, the new names would reach the prepare data only the next time
            // preparation runs.
            PrepareAgain();
        }

        protected override void CollatePrepareData()
        {
            if (PrepareData == null)
            {
                // Created only when no prepare data exists yet; later calls reuse the same object
                // and just replace its names.
                PrepareData = new CustomEntryNamesEnumPrepareEventArgs<TEnum>();
            }
            (PrepareData as CustomEntryNamesEnumPrepareEventArgs<TEnum>).SetCustomEntryNames(m_customEntryNames);
            base.CollatePrepareData();
        }
    }
}
