/*
 * Provides helpers for turning specifiers into group ids and groups, and a base class that builds
 * groups in a fixed sequence. Subclasses supply control and function groups, and may also supply
 * helper and selection functions. The protected specifier helpers expand ranges of regulars and
 * indexes into specifiers. They loop over regulars in the outer loop and indexes in the inner
 * loop, and their results are lazy LINQ sequences. GetNoFunctionGroup caches one group of
 * placeholder "No Function" entries per size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public static class GroupBuilderExtensionMethods
    {
        public static IEnumerable<FunctionGroupId> ToFunctionGroupIds(
            this IEnumerable<IConvertsToFunctionGroupId> sourceEnumerable, string functionGroupName)
        {
            // Lazy: each source is converted to an id under the given group name only when the
            // result is enumerated.
            return sourceEnumerable.Select(curSource => curSource.ToFunctionGroupId(functionGroupName));
        }


        public static IEnumerable<FunctionGroupSwapper.SwapFunctionGroupIdPair> ToSwapFunctionGroupIdPairs(
            this IEnumerable<IConvertsToFunctionGroupId> sourceEnumerable, string parentFunctionGroupName, string newContainedFunctionGroupName)
        {
            // Each source gives one pair: its id under the parent name and its id under the new
            // contained name.
            return sourceEnumerable.Select(curSource => new FunctionGroupSwapper.SwapFunctionGroupIdPair(curSource.ToFunctionGroupId(parentFunctionGroupName), curSource.ToFunctionGroupId(newContainedFunctionGroupName)));
        }


        public static ControlGroup BuildSpecifiedControlGroup(this ControlGroupSpecifier specifier, string controlGroupName)
        {
            return new ControlGroup(specifier.ToControlGroupId(controlGroupName));
        }

        public static FunctionGroup BuildSpecifiedFunctionGroup(this FunctionGroupSpecifier specifier, string functionGroupName)
        {
            return new FunctionGroup(specifier.ToFunctionGroupId(functionGroupName));
        }

        /// <summary>
        /// Calls the four-argument AddFunction twice with the same arguments, so the group gets two
        /// identical entries.
        /// </summary>
        public static FunctionGroup AddFunctionTwice(this FunctionGroup functionGroup, string functionName, AssignerRegularity? regularity = null, int? regular = null,
            int? index = null)
        {
            functionGroup.AddFunction(functionName, regularity, regular, index);
            return functionGroup.AddFunction(functionName, regularity, regular, index);
        }

        public static FunctionGroup AddFunctionTwice(this FunctionGroup functionGroup, FunctionId functionId)
        {
            functionGroup.AddFunction(functionId);
            return functionGroup.AddFunction(functionId);
        }
    }

    public abstract class GroupBuilder
    {
        /// <summary>
        /// Shared placeholder id used to fill slots that have no function.
        /// </summary>
        public static readonly NetworkFunctionId NoFunctionId = new NetworkFunctionId("No Function",
            AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.LocalServer);

        public static readonly NetworkFunctionId LedOnId = new NetworkFunctionId("LedOn",
            AssignerRegularity.NotSet, 0, 0, AssignerFunctionLocation.LocalServer);
        public static readonly NetworkFunctionId LedOffId = new NetworkFunctionId("LedOff",
            AssignerRegularity.NotSet, 0, 0,
            AssignerFunctionLocation.LocalServer);

        private static readonly Dictionary<int, FunctionGroup> s_noFunctionFunctionGroups =
            new Dictionary<int, FunctionGroup>();

        private static readonly object s_noFunctionFunctionsLock = new object();

        protected abstract void BuildControlGroups();

        protected abstract void BuildFunctionGroups();

        protected virtual void BuildSelectionFunctions()
        {
            
        }

        protected virtual void BuildHelperFunctions()
        {
            
        }

        /// <summary>
        /// With no maxIndex only minIndex is produced. With minIndex 2 and maxIndex 4 the count is
        /// 1 + 4 - 2 = 3, giving indexes 2, 3 and 4. If maxIndex is below minIndex - 1 the count is
        /// negative and Enumerable.Range throws ArgumentOutOfRangeException.
        /// </summary>
        protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(AssignerRegularity regularity, int regular, int minIndex = 0,
            int? maxIndex = null)
        {
            var numIndexes = maxIndex == null ? 1 : 1 + maxIndex.Value - minIndex;
            return
                Enumerable.Range(minIndex, numIndexes).Select(curIndex => new ControlGroupSpecifier(regularity, regular, curIndex));
        }

        protected static IEnumerable<ControlGroupSpecifier> GetControlGroupSpecifiers(AssignerRegularity regularity, int? minRegular = null,
            int? maxRegular = null, int minIndex = 0, int? maxIndex = null)
        {
            // Missing bounds default to the full range that AssignerRegularityHelper reports for
            // the regularity.
            var minRegularInt = minRegular ?? AssignerRegularityHelper.Min(regularity);
            var maxRegularInt = maxRegular ?? AssignerRegularityHelper.Max(regularity);
            var totalRegular = 1 + maxRegularInt - minRegularInt;
            // For regulars 1 to 2 and indexes 0 to 1 this yields (1,0), (1,1), (2,0) and (2,1) in
            // that order.
            return Enumerable.Range(minRegularInt, totalRegular)
                .SelectMany(curRegular => GetControlGroupSpecifiers(regularity, curRegular, minIndex, maxIndex));
        }

        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity, int regular,
            int minIndex = 0, int? maxIndex = null)
        {
            var numIndexes = maxIndex == null ? 1 : 1 + maxIndex.Value - minIndex;
            return Enumerable.Range(minIndex, numIndexes)
                .Select(curIndex => new FunctionGroupSpecifier(regularity, regular, curIndex));
        }

        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity,
            IEnumerable<int> regulars, int minIndex = 0, int? maxIndex = null)
        {
            // Regulars are taken in the order given and need not be contiguous, and duplicate
            // regulars give duplicate specifiers.
            return regulars.SelectMany(curRegular => GetFunctionGroupSpecifiers(regularity, curRegular, minIndex, maxIndex));
        }

        protected static IEnumerable<FunctionGroupSpecifier> GetFunctionGroupSpecifiers(AssignerRegularity regularity,
            int? minRegular = null, int? maxRegular = null, int minIndex = 0, int? maxIndex = null)
        {
            var minRegularInt = minRegular ?? AssignerRegularityHelper.Min(regularity);
            var maxRegularInt = maxRegular ?? AssignerRegularityHelper.Max(regularity);
            // Inclusive count, for example regulars 1 to 4 give 1 + 4 - 1 = 4 values.
            var totalRegular = 1 + maxRegularInt - minRegularInt;
            var regulars = Enumerable.Range(minRegularInt, totalRegular);
            return GetFunctionGroupSpecifiers(regularity, regulars, minIndex, maxIndex);
        }

        /// <summary>
        /// Every caller asking for the same count receives the same FunctionGroup instance, so any
        /// change made to it is seen by all of them.
        /// </summary>
        protected static FunctionGroup GetNoFunctionGroup(int numNoFunctions)
        {
            lock (s_noFunctionFunctionsLock)
            {
                FunctionGroup existingNoFunctionGroup;
                if (!s_noFunctionFunctionGroups.TryGetValue(numNoFunctions, out existingNoFunctionGroup))
                {
                    // The name carries the count, for example "NoFunctionsGroup3". A count of zero
                    // or less gives an empty group, cached under that count.
                    existingNoFunctionGroup = new FunctionGroup("NoFunctionsGroup" + numNoFunctions,
                        AssignerRegularity.NotSet,0,0);
                    for (var loop = 0; loop < numNoFunctions; loop++)
                    {
                        existingNoFunctionGroup.AddFunction(NoFunctionId);
                    }

                    s_noFunctionFunctionGroups.Add(numNoFunctions, existingNoFunctionGroup);
                }

                return existingNoFunctionGroup;
            }
        }


        /// <summary>
        /// Helper functions are built first, then control groups, then function groups, and
        /// selection functions last. The two virtual steps do nothing unless overridden.
        /// </summary>
        public void BuildGroups()
        {
            BuildHelperFunctions();
            BuildControlGroups();
            BuildFunctionGroups();
            BuildSelectionFunctions();
        }
    }
}
