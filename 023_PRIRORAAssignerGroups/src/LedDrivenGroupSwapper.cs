using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
	/// <summary>
	/// Each function with a FunctionId gets its own LED-driven control whose swapper fires when
	/// that LED lights; a function with a null FunctionId supplies the groups restored when no LED
	/// is lit.
	/// </summary>
	public class LedDrivenGroupSwapper
	{
		public class FunctionDetails
		{
			public FunctionId FunctionId { get; }
			public string[] NewContainedGroupNames { get; }
			public FunctionGroupSpecifier[] GroupSpecifiers { get; }

			public FunctionDetails(FunctionId functionId, string newContainedGroupName, FunctionGroupSpecifier groupSpecifier = null)
				: this(functionId, new[] { newContainedGroupName }, new[] { groupSpecifier })
			{}
			public FunctionDetails(FunctionId functionId, string[] newContainedGroupNames, FunctionGroupSpecifier[] groupSpecifiers = null)
			{
				FunctionId = functionId;
				NewContainedGroupNames = newContainedGroupNames;
				// Without explicit specifiers every config falls back to the parent specifier, so
				// the array is padded with nulls to match the number of contained group names.
				GroupSpecifiers = groupSpecifiers ?? Enumerable.Repeat(null as FunctionGroupSpecifier, newContainedGroupNames.Length).ToArray();
			}
		}

		private readonly FunctionGroupSwapper m_noControlsLitSwapper;
		private readonly List<LedDrivenGroupSwapperControl> m_allLedDrivenControls = new List<LedDrivenGroupSwapperControl>();

		public LedDrivenGroupSwapper(string controlNameSuffix, string[] parentGroupNames, string[] swapPoints, FunctionGroupSpecifier[] parentGroupSpecifiers, FunctionDetails[] functionDetails)
		{
			// Every per-config array, including each function's contained names and specifiers,
			// must have at least swapPoints.Length entries or indexing throws.
			var numConfigsPerFunction = swapPoints.Length;
			var allControlsToAssign = new Dictionary<AssignerControl, FunctionId>();
			foreach (var curFunctionDetails in functionDetails)
			{
				FunctionGroupSwapper curFunctionGroupSwapper;
				if (curFunctionDetails.FunctionId != null)
				{
					var curFunctionId = curFunctionDetails.FunctionId;
					var ledControl = new LedDrivenGroupSwapperControl(curFunctionId.Name + controlNameSuffix, curFunctionId.Regularity, curFunctionId.Regular, curFunctionId.Index, this);
					m_allLedDrivenControls.Add(ledControl);
					allControlsToAssign.Add(ledControl, curFunctionDetails.FunctionId);
					// A second function with a null FunctionId would replace the earlier "no
					// controls lit" swapper, so only the last one takes effect.
					curFunctionGroupSwapper = ledControl.FunctionGroupSwapper;
				}
				else
				{
					// All of the "controls" are unassigned, so create the "no controls lit" swapper
					m_noControlsLitSwapper = new FunctionGroupSwapper();
					curFunctionGroupSwapper = m_noControlsLitSwapper;
				}

				for (var configNum = 0; configNum < numConfigsPerFunction; configNum++)
				{
					var curParentGroupName = parentGroupNames[configNum];
					var curSwapPoint = swapPoints[configNum];
					var curNewContainedGroupName = curFunctionDetails.NewContainedGroupNames[configNum];
					var curContainedGroupSpecifier = curFunctionDetails.GroupSpecifiers[configNum];

					// One swap pair is added per parent specifier, so each config yields
					// parentGroupSpecifiers.Length pairs; a null contained specifier reuses the
					// parent's.
					curFunctionGroupSwapper.AddGroups(curSwapPoint, parentGroupSpecifiers.Select(curParentGroupSpecifier =>
						new FunctionGroupSwapper.SwapFunctionGroupIdPair
						(
							curParentGroupSpecifier.ToFunctionGroupId(curParentGroupName),
							(curContainedGroupSpecifier ?? curParentGroupSpecifier).ToFunctionGroupId(curNewContainedGroupName)
						)
					));
				}
			}

			// The Assigner instance of each LED-driven control and thence "all controls are unlit" swapper
			// must be created before we assign them to controls
			foreach (var curControlIdPair in allControlsToAssign)
			{
				Assigner.TheAssigner.AssignById(curControlIdPair.Key, curControlIdPair.Value);
			}
		}

		public LedDrivenGroupSwapper(string controlNameSuffix, string parentGroupName, string swapPoint, FunctionGroupSpecifier[] parentGroupSpecifiers, FunctionDetails[] functionDetails)
			: this(controlNameSuffix, new[] { parentGroupName }, new[] { swapPoint }, parentGroupSpecifiers, functionDetails)
		{}

		/// <summary>
		/// Called from a control whose LED just went off; the default groups are swapped in only
		/// once every LED-driven control reports unlit.
		/// </summary>
		public void HandleLedSwitchOff()
		{
			// Only check whether any controls are lit if a "no controls lit" swapper exists
			if (m_noControlsLitSwapper != null)
			{
				var noControlsAreLit = !m_allLedDrivenControls.Any(curLedControl => curLedControl.LedIsOn);
				if (noControlsAreLit)
				{
					m_noControlsLitSwapper.Swap();
				}
			}
		}
	}

	internal class LedDrivenGroupSwapperControl : AssignerControl
	{
		/// <summary>
		/// Null until the first LED state is applied, so the first state always triggers a swap or
		/// the unlit check even if it is off.
		/// </summary>
		private bool? m_ledIsOn;
		private readonly LedDrivenGroupSwapper m_parentGroupSwapper;
		private PrepareEventArgs m_lastPrepareData;

		public bool LedIsOn => m_ledIsOn.GetValueOrDefault();
		public FunctionGroupSwapper FunctionGroupSwapper { get; }

		public LedDrivenGroupSwapperControl(string name, AssignerRegularity regularity, int regular, int index, LedDrivenGroupSwapper parentGroupSwapper)
			: base(name, regularity, regular, index)
		{
			FunctionGroupSwapper = new FunctionGroupSwapper();
			m_parentGroupSwapper = parentGroupSwapper;
		}

		// We rely on DisplayIfValid being implemented through this Display function being called
		// while we are disabled and remembering the last value, so that we can re-apply the
		// correct LED state after Prepare() makes it invalid and turns it off.
		// Likewise, the Prepare() function will be called when the control is valid before
		// Display() and state will be reapplied.
		public override void Display(ValueEventArgs e)
		{
			var lastPrepare = m_lastPrepareData;
			// LED values that arrive while output is not valid are ignored here; Prepare has
			// already forced the LED off for that case.
			if (lastPrepare != null && lastPrepare.OutputValid == OutputValidity.Valid && e is LedValueEventArgs ledValue)
			{
				ApplyLedState(ledValue.LedStatus == LedStatus.On);
			}
		}

		public override void Prepare(PrepareEventArgs e)
		{
			m_lastPrepareData = e;
			if (m_lastPrepareData.OutputValid != OutputValidity.Valid)
			{
				ApplyLedState(false);
			}
		}

		private void ApplyLedState(bool ledOn)
		{
			// Repeated identical states are filtered out so a steady LED does not re-swap groups
			// on every display update.
			if (!m_ledIsOn.HasValue || m_ledIsOn.Value != ledOn)
			{
				m_ledIsOn = ledOn;

				if (ledOn)
				{
					FunctionGroupSwapper.Swap();
				}
				else
				{
					HandleLedOff();
				}
			}
		}

		private void HandleLedOff()
		{
			m_parentGroupSwapper.HandleLedSwitchOff();
		}
	}
}
