/*
 * Selects one of several sets of function-group swaps according to an enum value that arrives at
 * an assigner control. Each FunctionDetails entry becomes its own FunctionGroupSwapper, keyed by
 * its enum value, and an entry with no value becomes the catch-all swapper. The constructor builds
 * all swappers and then assigns a private control to the given function id. After a valid Prepare,
 * that control's Display hands the received enum to ApplySwapForEnumValue, which runs the matching
 * swapper or the catch-all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    public class EnumDrivenGroupSwapper<TEnum> where TEnum : struct
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EnumDrivenGroupSwapper", System.Diagnostics.SourceLevels.Warning);
        /// <summary>
        /// One swap choice: a null EnumValue marks the catch-all entry, and element i of both
        /// arrays belongs to swap point i.
        /// </summary>
        public class FunctionDetails
        {
            public TEnum? EnumValue { get; }
            public String[] NewContainedGroupNames { get; }
            public FunctionGroupSpecifier[] GroupSpecifiers { get; }
            /// <summary>
            /// Wraps the single name and specifier into one-element arrays, so it only suits a
            /// swapper with one swap point.
            /// </summary>
            public FunctionDetails(TEnum? enumValue, String newContainedGroupName, FunctionGroupSpecifier groupSpecifier = null) :
              this(enumValue, new[] { newContainedGroupName }, new[] { groupSpecifier })
            {
            }
            public FunctionDetails(TEnum? enumValue, String[] newContainedGroupNames, FunctionGroupSpecifier[] groupSpecifiers = null)
            {
                EnumValue = enumValue;
                NewContainedGroupNames = newContainedGroupNames;
                // A null specifier at position i means the contained group reuses the parent's
                // specifier (see the ?? below); with no array given, every position is null.
                GroupSpecifiers = groupSpecifiers ?? Enumerable.Repeat<FunctionGroupSpecifier>(null, newContainedGroupNames.Length).ToArray();
            }
        }
        public EnumDrivenGroupSwapper(FunctionId functionId, String controlNameSuffix, String parentGroupName, 
          String swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers, EnumDrivenGroupSwapper<TEnum>.FunctionDetails[] functionDetails) :
          this(functionId, controlNameSuffix, new[] { parentGroupName }, new[] { swapPoint }, parentGroupSpecifiers, functionDetails)
        {
        }
        private readonly Dictionary<TEnum, FunctionGroupSwapper> m_groupSwapperDictionary = new Dictionary<TEnum, FunctionGroupSwapper>();
        private readonly FunctionGroupSwapper m_noValueMatchSwapper;

        /// <summary>
        /// parentGroupNames and each entry's arrays are indexed by swap-point position, so they
        /// need at least swapPoints.Length elements.
        /// </summary>
        public EnumDrivenGroupSwapper(FunctionId functionId, String controlNameSuffix, String[] parentGroupNames, 
          String[] swapPoints, FunctionGroupSpecifier[] parentGroupSpecifiers, EnumDrivenGroupSwapper<TEnum>.FunctionDetails[] functionDetails)
        {
            var curSwapPointCount = swapPoints.Length;
            var combinedFunctionDetails = functionDetails.ToList();

            // True only when every supplied entry carries an enum value, so an explicit
            // null-valued entry always replaces the blank default.
            if (!functionDetails.Any(curFunctionDetails => !curFunctionDetails.EnumValue.HasValue))
            {
                // No catch-all function has been included in the input, so make one to swap-in the BlankControl group (which is not TEnum specific)
                var curBlankGroupId = FunctionGroup.BlankFunctionGroupId;
                combinedFunctionDetails.Add(
                  new FunctionDetails(default(TEnum?), // indicated NULL enum value passed to generic constructor
                                      Enumerable.Repeat(curBlankGroupId.Name, curSwapPointCount).ToArray(),
                                      Enumerable.Repeat(new FunctionGroupSpecifier(curBlankGroupId.Regularity, curBlankGroupId.Regular, curBlankGroupId.Index), curSwapPointCount).ToArray()));
            }
            // Entries with the same enum value overwrite one another in the dictionary, and the
            // last null-valued entry becomes the catch-all.
            foreach (var curFunctionDetails in combinedFunctionDetails)
            {
                var curSwapper = new FunctionGroupSwapper();

                if (curFunctionDetails.EnumValue.HasValue)
                    m_groupSwapperDictionary[curFunctionDetails.EnumValue.Value] = curSwapper;
                else
                    m_noValueMatchSwapper = curSwapper;
                for (var curSwapPointIndex = 0; curSwapPointIndex < curSwapPointCount; curSwapPointIndex++)
                {
                    var curParentGroupName = parentGroupNames[curSwapPointIndex];
                    var curSwapPoint = swapPoints[curSwapPointIndex];
                    var curNewContainedGroupName = curFunctionDetails.NewContainedGroupNames[curSwapPointIndex];
                    var curContainedGroupSpecifier = curFunctionDetails.GroupSpecifiers[curSwapPointIndex];
                    // Each parent specifier yields one pair. For example, 2 parent specifiers and
                    // 3 swap points give 3 AddGroups calls with 2 pairs each, all sharing the
                    // parent specifier's regularity, regular and index.
                    curSwapper.AddGroups(curSwapPoint, 
                      parentGroupSpecifiers.Select(curParentGroupSpecifier => 
                        new FunctionGroupSwapper.SwapFunctionGroupIdPair(
                          curParentGroupSpecifier.ToFunctionGroupId(curParentGroupName),
                          (curContainedGroupSpecifier ?? curParentGroupSpecifier).ToFunctionGroupId(curNewContainedGroupName))));
                }
            }
            // Assert that catch-all function has been provided in case no TEnum value matches (should have been provided by default added above):
            PriroraAssert.Assert(m_noValueMatchSwapper != null);
            // The control keeps a reference to this instance, which keeps it alive through the
            // assignment.
            EnumDrivenGroupSwapperControl curControl = new EnumDrivenGroupSwapperControl(
              functionId.Name + controlNameSuffix, functionId.Regularity, functionId.Regular, functionId.Index, this);

            Assigner.TheAssigner.AssignById(curControl, functionId);
        }

        /// <summary>
        /// A null value, or a value that has no dictionary entry, falls back to the catch-all
        /// swapper; the constructor assert guarantees that swapper is not null.
        /// </summary>
        private void ApplySwapForEnumValue(TEnum? enumValue)
        {
            FunctionGroupSwapper groupSwapper = null;

            if (enumValue != null)
                m_groupSwapperDictionary.TryGetValue(enumValue.Value, out groupSwapper);
            if (groupSwapper == null)
                groupSwapper = m_noValueMatchSwapper;
            groupSwapper.Swap();
        }

        /// <summary>
        /// Display only acts after a Prepare that reported valid output; before any Prepare
        /// arrives, nothing is swapped.
        /// </summary>
        private class EnumDrivenGroupSwapperControl : AssignerControl
        {
            public EnumDrivenGroupSwapperControl(String name, AssignerRegularity regularity, int regular, int index,
                EnumDrivenGroupSwapper<TEnum> parentGroupSwapper) : base(name, regularity, regular, index)
            {
                m_parentGroupSwapper = parentGroupSwapper;
            }

            private readonly EnumDrivenGroupSwapper<TEnum> m_parentGroupSwapper;
            private PrepareEventArgs m_lastPrepareData;

            public override void Display(ValueEventArgs e)
            {
                var curPrepareData = m_lastPrepareData;
                
                // Reads the field once into a local so the null check and the validity check see
                // the same object even if Prepare replaces it meanwhile.
                if ((curPrepareData != null) && (curPrepareData.OutputValid == OutputValidity.Valid))
                {
                    if (e is EnumValueEventArgs<TEnum> curEnumEvent)
                        m_parentGroupSwapper.ApplySwapForEnumValue(curEnumEvent.EnumValue);
                    else
                    {
                        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, "Received unsupported ValueEventArgs of type " + e.GetType());
                        m_parentGroupSwapper.ApplySwapForEnumValue(default(TEnum?)); // Act as if an unmatched Enum value was received
                    }
                }
            }

            public override void Prepare(PrepareEventArgs e)
            {
                m_lastPrepareData = e;
                // Invalid output swaps in the catch-all groups right away instead of waiting for a
                // Display.
                if (m_lastPrepareData.OutputValid != OutputValidity.Valid)
                    m_parentGroupSwapper.ApplySwapForEnumValue(default(TEnum?));
            }
        }
    }
}
