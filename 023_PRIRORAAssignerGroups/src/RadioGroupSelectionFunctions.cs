/*
 * Builds a set of mutually cancelling group selection functions, one for each FunctionDetails
 * entry, all sharing one intercancel set and the same regularity, regular and index. For each
 * function and each configuration slot, the function's own swapper gets, at that slot's swap
 * point, one pair per parent specifier that maps the parent group to the function's contained
 * group. The shorter constructors only expand a single swap point, or a single parent group and
 * swap point, into arrays for the main constructor.
 */
using PRIRORA.AssignerLib;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
	public class RadioGroupSelectionFunctions
	{
		public class FunctionDetails
		{
			public string Name { get; }
			public string[] Legends { get; }
			public string[] NewContainedGroupNames { get; }
			public LedColourType BaseColour { get; }
			public bool SelectOnSwitchOff { get; }
			public LedValueEventArgs SelectedLedValue { get; }
			public FunctionGroupSpecifier[] GroupSpecifiers { get; }

			public FunctionDetails(string name, string[] legends, string newContainedGroupName, FunctionGroupSpecifier groupSpecifier = null, LedColourType baseColour = LedColourType.Default, bool selectOnSwitchOff = false, LedValueEventArgs selectedLedValue = null)
				: this(name, legends, new[] { newContainedGroupName }, new[] { groupSpecifier }, baseColour, selectOnSwitchOff, selectedLedValue)
			{}
			public FunctionDetails(string name, string[] legends, string[] newContainedGroupNames, FunctionGroupSpecifier[] groupSpecifiers = null, LedColourType baseColour = LedColourType.Default, bool selectOnSwitchOff = false, LedValueEventArgs selectedLedValue = null)
			{
				Name = name;
				Legends = legends;
				NewContainedGroupNames = newContainedGroupNames;
				BaseColour = baseColour;
				SelectOnSwitchOff = selectOnSwitchOff;
				SelectedLedValue = selectedLedValue;
				// With no specifiers given, an all-null array as long as the names is used, so
				// every slot falls back to the parent specifier when pairs are built; two names
				// give [null, null].
				GroupSpecifiers = groupSpecifiers ?? Enumerable.Repeat(null as FunctionGroupSpecifier, newContainedGroupNames.Length).ToArray();
			}
		}

		/// <summary>
		/// One set is shared by every function this constructor creates.
		/// </summary>
		private readonly GroupSelectionFunctionIntercancelSet m_intercancelSet;

		public GroupSelectionFunctionIntercancelSet IntercancelSet => m_intercancelSet;

		public RadioGroupSelectionFunctions(
			AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex,
			string[] parentGroupNames, string[] swapPoints, FunctionGroupSpecifier[] parentGroupSpecifiers,
			FunctionDetails[] functionDetails, LedColourType baseColour = LedColourType.Default)
		{
			// The swap point count sets the number of slots; parentGroupNames and each entry's
			// NewContainedGroupNames and GroupSpecifiers need at least that many items, or
			// indexing throws IndexOutOfRangeException.
			var numConfigsPerFunction = swapPoints.Length;
			var anyFunctionIsSelectOnSwitchOff = functionDetails.Any(curFunctionDetails => curFunctionDetails.SelectOnSwitchOff);
			m_intercancelSet = new GroupSelectionFunctionIntercancelSet();

			var isFirstButton = true;
			foreach (var curFunctionDetails in functionDetails)
			{
				// A function colour of Default defers to the constructor's baseColour, and only
				// the first entry is passed isFirstButton true. The next flag is true only for
				// entries that are not select-on-switch-off while some other entry is: with [A,
				// B(SelectOnSwitchOff)], A gets true and B gets false.
				var curSelFunction = new GroupSelectionFunction(curFunctionDetails.Name, selFunctionRegularity, selFunctionRegular, selFunctionIndex, curFunctionDetails.Legends, m_intercancelSet,
					(curFunctionDetails.BaseColour == LedColourType.Default) ? baseColour : curFunctionDetails.BaseColour,
					isFirstButton, anyFunctionIsSelectOnSwitchOff && !curFunctionDetails.SelectOnSwitchOff,
					curFunctionDetails.SelectedLedValue);

				for (var configNum = 0; configNum < numConfigsPerFunction; configNum++)
				{
					var curParentGroupName = parentGroupNames[configNum];
					var curSwapPoint = swapPoints[configNum];
					var curNewContainedGroupName = curFunctionDetails.NewContainedGroupNames[configNum];
					var curContainedGroupSpecifier = curFunctionDetails.GroupSpecifiers[configNum];

					// The contained id uses the slot's own specifier when it is non-null,
					// otherwise the same parent specifier; two parent specifiers over two slots
					// add four pairs in all.
					curSelFunction.FunctionGroupSwapper.AddGroups(curSwapPoint, parentGroupSpecifiers.Select(curParentGroupSpecifier =>
						new FunctionGroupSwapper.SwapFunctionGroupIdPair
						(
							curParentGroupSpecifier.ToFunctionGroupId(curParentGroupName),
							(curContainedGroupSpecifier ?? curParentGroupSpecifier).ToFunctionGroupId(curNewContainedGroupName)
						)
					));
				}

				// If several entries set SelectOnSwitchOff, the last one in the array is the one
				// kept.
				if (curFunctionDetails.SelectOnSwitchOff)
				{
					m_intercancelSet.SelectOnSwitchOffFunction = curSelFunction;
				}

				isFirstButton = false;
			}
		}

		/// <summary>
		/// The one swap point is repeated for every parent group name, so the slot count equals
		/// parentGroupNames.Length.
		/// </summary>
		public RadioGroupSelectionFunctions(
			AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex,
			string[] parentGroupNames, string swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers,
			FunctionDetails[] functionDetails, LedColourType baseColour = LedColourType.Default)
			: this(selFunctionRegularity, selFunctionRegular, selFunctionIndex,
				   parentGroupNames, Enumerable.Repeat(swapPoint, parentGroupNames.Length).ToArray(), parentGroupSpecifiers,
				   functionDetails, baseColour)
		{}

		/// <summary>
		/// One parent group and one swap point give a single slot, so each entry needs only one
		/// contained group name.
		/// </summary>
		public RadioGroupSelectionFunctions(
			AssignerRegularity selFunctionRegularity, int selFunctionRegular, int selFunctionIndex,
			string parentGroupName, string swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers,
			FunctionDetails[] functionDetails, LedColourType baseColour = LedColourType.Default)
			: this(selFunctionRegularity, selFunctionRegular, selFunctionIndex,
			       new[] { parentGroupName }, new[] { swapPoint }, parentGroupSpecifiers,
			       functionDetails, baseColour)
		{}
	}
}
