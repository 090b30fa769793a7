/*
 * Keeps a set of selector adjusters in step: when any one changes its selected description, every
 * adjuster, including the sender, is asked to select that same description.
 */
using System.Collections.Generic;

namespace PRIRORA.AssignerGroups
{
    public class FunctionSelectorAdjusterGanger
    {
        readonly List<FunctionSelectorAdjuster> m_selectorAdjusters =
            new List<FunctionSelectorAdjuster>();

        public void Add(FunctionSelectorAdjuster selectorAdjuster)
        {
            m_selectorAdjusters.Add(selectorAdjuster);
            // Adjusters are never unsubscribed or removed, so each stays ganged for the life of
            // this object.
            selectorAdjuster.SelectedDescriptionChanged += SelectorAdjusterOnSelectedDescriptionChanged;
        }

        bool m_changingGangedSelectorAdjusters;
        void SelectorAdjusterOnSelectedDescriptionChanged(object sender,
            FunctionSelectorAdjuster.SelectionChangedEventArgs descriptionArgs)
        {
            // SelectByDescription on the other adjusters can raise their own change events. This
            // flag drops those nested events so one change does not recurse through the set.
            if (m_changingGangedSelectorAdjusters)
                return;

            m_changingGangedSelectorAdjusters = true;
            foreach (var curSelectorAdjuster in m_selectorAdjusters)
            {
                curSelectorAdjuster.SelectByDescription(descriptionArgs.Description);
            }

            m_changingGangedSelectorAdjusters = false;
        }


    }
}
