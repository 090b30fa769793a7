/*
 * Keeps a set of numbered pages, each with a selection function and a control whose LED state is
 * tracked. It switches to a page when a function mapped to that page starts adjusting while none
 * of its pages is selected. The constructor builds one radio-group selection function per page and
 * assigns a control to each, and PageChanged records which page LEDs are on. AddFunctionToPage
 * fills per-regularity maps from function name to page numbers, which FunctionAdjustmentStarted
 * reads when ShouldSwapFromFunctions is set. Page numbers are 1-based throughout, and every array
 * is indexed by page - 1.
 */
using System;
using System.Collections.Generic;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.SelectedParamGroupSwapping
{
    public class FunctionToPageListMapperAndSwapper
    {
        /// <summary>
        /// Passed as the legends of every page selection function.
        /// </summary>
        private static readonly string[] s_legends = { "PgSl", "Page Selector" };

        /// <summary>
        /// For each regularity, maps a function name to the pages it appears on, in the order they
        /// were first added. Only regularities passed to the constructor get a map.
        /// </summary>
        private readonly Dictionary<AssignerRegularity, Dictionary<string, List<int>>> m_regularityDictionary = new Dictionary<AssignerRegularity, Dictionary<string, List<int>>>();
        private readonly DisplayIfValidEventAssignerControl[] m_pageControl;
        private readonly FunctionId[] m_selectionFunctionIds;
        /// <summary>
        /// Indexed by page - 1. An entry is true while that page's control reports its LED as On.
        /// </summary>
        private readonly bool[] m_pageSelected;

        /// <summary>
        /// False by default, so FunctionAdjustmentStarted does nothing until a caller sets it.
        /// </summary>
        public bool ShouldSwapFromFunctions { get; set; }

        public FunctionToPageListMapperAndSwapper(
            IReadOnlyCollection<AssignerRegularity> dictionaryRegularities,
            FunctionGroupId parentGroupId,
            string pageGroupNamePrefix,
            FunctionGroupSpecifier pageGroupSpecifiers,
            string swapPoint,
            string swapperName,
            AssignerRegularity swapperRegularity,
            int swapperRegular,
            int numberOfPages)
        {
            foreach (AssignerRegularity regularity in dictionaryRegularities)
            {
                // A regularity that appears twice in the input is skipped, so Add never throws on
                // a duplicate key.
                if (!m_regularityDictionary.TryGetValue(regularity, out _))
                {
                    m_regularityDictionary.Add(regularity, new Dictionary<string, List<int>>());
                }
            }

            m_pageSelected = new bool[numberOfPages];
            m_pageControl = new DisplayIfValidEventAssignerControl[numberOfPages];
            m_selectionFunctionIds = new FunctionId[numberOfPages];

            List<RadioGroupSelectionFunctions.FunctionDetails> functionDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>();

            for (var page = 1; page <= numberOfPages; page++)
            {
                // Names are swapperName plus the page number. For example, swapperName "Pg" with 3
                // pages gives Pg1, Pg2 and Pg3, all with index 0.
                FunctionId fId = new FunctionId(swapperName + page, swapperRegularity, swapperRegular, 0);
                m_selectionFunctionIds[page - 1] = fId;

                // Each selection function is tied to the page group named pageGroupNamePrefix plus
                // the page number.
                functionDetails.Add(new RadioGroupSelectionFunctions.FunctionDetails(fId.Name, s_legends, pageGroupNamePrefix + page, pageGroupSpecifiers));
            }

            new RadioGroupSelectionFunctions(
                swapperRegularity, swapperRegular, 0, parentGroupId.Name, swapPoint, new[] { FunctionGroupSpecifierHelpers.GetFunctionGroupSpecifier(parentGroupId) }, functionDetails.ToArray());

            for (var page = 1; page <= numberOfPages; page++)
            {
                // The control index is the page number. PageChanged relies on this to find the
                // page's slot through Id.Index - 1.
                var ctrl = new DisplayIfValidEventAssignerControl(new ControlId(swapperName + page, swapperRegularity, swapperRegular, page));
                m_pageSelected[page - 1] = false;
                m_pageControl[page - 1] = ctrl;

                ctrl.DisplayIfValidChanged += PageChanged;

                var funcId = new FunctionId(swapperName + page, swapperRegularity, swapperRegular, 0);
                // The id built on the line above has the same values as
                // m_selectionFunctionIds[page - 1].
                Assigner.TheAssigner.AssignById(ctrl, funcId);
            }
        }

        Dictionary<string, List<int>> GetDictionaryForRegularity(AssignerRegularity regularity)
        {
            m_regularityDictionary.TryGetValue(regularity, out Dictionary<string, List<int>> dictionary);
            return dictionary;
        }

        /// <summary>
        /// Assembles a dictionary of (regularity, function name, list of page numbers). Future activations of a function will swap to any page that function is assigned to
        /// </summary>
        /// <param name="funcName">Corresponds to a Function on the plugin. 
        /// This is done because any given function might have been added to multiple dashboards or pages or types</param>
        /// <param name="pageNum">The index of which page GUI control element this Function controls</param>
        public void AddFunctionToPage(string funcName, int pageNum, AssignerRegularity regularity)
        {
            Dictionary<string, List<int>> dictionary = GetDictionaryForRegularity(regularity);
            if (dictionary != null)
            {
                if (!dictionary.TryGetValue(funcName, out List<int> pages))
                {
                    // A page already listed for this name is not added twice. The first page added
                    // stays at position 0, and that is the page FunctionAdjustmentStarted swaps
                    // to.
                    dictionary.Add(funcName, new List<int> { pageNum });
                }
                else if (!dictionary[funcName].Contains(pageNum))
                {
                    dictionary[funcName].Add(pageNum);
                }
            }
            else
            {
                // A regularity that was not given to the constructor is reported through
                // PriroraAssert.Fail, and the mapping is dropped.
                PriroraAssert.Fail(string.Format("No dictionary exists for the regularity specified: {0}", regularity));
            }
        }

        private void PageChanged(object sender, ValueEventArgs e)
        {
            if (sender is DisplayIfValidEventAssignerControl dispIfCtrl)
            {
                if (e is LedValueEventArgs led)
                {
                    // Any LED value other than On, including Off, marks the page as unselected.
                    m_pageSelected[dispIfCtrl.Id.Index - 1] = led.Equals(LedValueEventArgs.On);
                } else {
                    PriroraAssert.Fail("Received unexpected arguments for PageChanged in FunctionToPageListMapperAndSwapper");
                }
            } else {
                PriroraAssert.Fail("Incorrect control type calling PageChanged in FunctionToPageListMapperAndSwapper");
            }
        }

        private List<int> GetPageNumbersFromFunctionNameAndRegularity(string funcName, AssignerRegularity regularity)
        {
            List<int> pageNumberList = null;
            Dictionary<string, List<int>> dictionary = GetDictionaryForRegularity(regularity);
            if (dictionary != null)
            {
                dictionary.TryGetValue(funcName, out pageNumberList);
            }
            return pageNumberList;
        }

        // if one of the functions mapped to a page is blasted, then we check if that page is already selected

        // if the page is not already selected, we will automatically send the function to the page using bang


        public void FunctionAdjustmentStarted(object sender, FunctionIdValueEventArgs functionIdArgs)
        {
            if (ShouldSwapFromFunctions)
            {
                List<int> pageNumberList = GetPageNumbersFromFunctionNameAndRegularity(functionIdArgs.FunctionId.Name, functionIdArgs.FunctionId.Regularity);

                // A function that was never mapped, or was mapped under another regularity,
                // returns null and is ignored.
                if (pageNumberList != null && pageNumberList.Count != 0)
                {
                    var pagesAreAllUnselected = true;
                    foreach (int index in pageNumberList)
                    {
                        // If any mapped page is already selected, no swap happens.
                        if (m_pageSelected[index - 1])
                        {
                            pagesAreAllUnselected = false;
                        }
                    }

                    if (pagesAreAllUnselected)
                    {
                        // Swaps to the first listed page. For pages [3, 1] with both unselected,
                        // page 3's control gets a Press and then a Release.
                        DisplayIfValidEventAssignerControl displayCtrl = m_pageControl[pageNumberList[0] - 1];
                        displayCtrl.Send(SwitchValueEventArgs.Press);
                        displayCtrl.Send(SwitchValueEventArgs.Release);
                    }
                }
            }
        }

        public FunctionId GetPrevPageFuncId(int pageNum)
        {
            // For pageNum 3 this returns page 2's selection function. Page 1 has no previous page
            // and gets NoFunctionId.
            return pageNum == 1 ? GroupBuilder.NoFunctionId : m_selectionFunctionIds[pageNum - 2];
        }

        public FunctionId GetNextPageFuncId(int pageNum)
        {
            // m_selectionFunctionIds[pageNum] belongs to page pageNum + 1. With 4 pages, pageNum 2
            // gives page 3's function and pageNum 4 gives NoFunctionId.
            return pageNum == m_pageControl.Length ? GroupBuilder.NoFunctionId : m_selectionFunctionIds[pageNum];
        }
    }
}
