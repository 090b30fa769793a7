/*
 * Keeps the ordered list of tile serial numbers as a string-list function value and uses a
 * TileOrder object both to check the list and to apply it. SetTileSerialNumberOrder rejects lists
 * that hold duplicates and stores a copy of any other list. RestrictValue asks the TileOrder to
 * add any connected tiles that a requested list leaves out, then passes the result on to the base
 * restriction. UpdateHardware hands the stored order back to the same TileOrder, and readers get
 * an empty list rather than null.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
	internal class AllTilesSerialNumberOrderFunction :
		GenericFunction
	{
		private readonly TileOrder m_tileOrder;

		/// <summary>
		/// Shared empty list, returned in place of a null value so that callers never need a null
		/// check.
		/// </summary>
		private static readonly IReadOnlyList<string> s_emptyStringList = new string[] { };

		public IReadOnlyList<string> AllKnownTileSerialNumbersInOrder =>
			(CurrentValue as StringListValueEventArgs)?.StringListValue ?? s_emptyStringList;

		public AllTilesSerialNumberOrderFunction(
			string name,
			AssignerRegularity regularity,
			int regular,
			int index,
			TileOrder tileOrder) :
			base(
				new StringListValueEventArgs(),
				false)
		{
			m_tileOrder = tileOrder;

			SetFunctions(
				new NoGenericAssignerFunction(
					name,
					regularity,
					regular,
					index,
					this),
				new ConsoleStorageGenericStorage(this),
				new NoGenericGrouping(this));
		}

		public void SetTileSerialNumberOrder(IReadOnlyList<string> allTileSerialNumbers)
		{
			// A HashSet drops repeated entries, so any shrink in the count means a duplicate:
			// ["A","B","A"] gives 3 against 2, and the call asserts and leaves the current value
			// unchanged.
			if ( allTileSerialNumbers.Count != new HashSet<string>(allTileSerialNumbers).Count )
			{
				PriroraAssert.Fail($"{nameof(SetTileSerialNumberOrder)}(): Attempt to set invalid order with duplicates: {allTileSerialNumbers.AsString()}");
				return;
			}
			
			SetValue( new StringListValueEventArgs( new List<string>( allTileSerialNumbers ) ) );
		}
		
		protected override void UpdateHardware()
		{
			m_tileOrder.ApplyTileOrder();
		}

		protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
		{
			ValueEventArgs restrictedValue;
			
			if ( requestedVal is StringListValueEventArgs slvea )
			{
				// A list value of null is treated as an empty list, so the TileOrder still gets
				// the chance to fill in every connected tile.
				IReadOnlyList<string> stringList = slvea.StringListValue ?? s_emptyStringList;

				IReadOnlyList<string> correctedTileOrder = m_tileOrder.EnsureOrderIncludesAllConnectedTiles( stringList, out bool wasCorrected );

				// Only a corrected list is copied into new event args; an unchanged request is
				// passed through as the same object.
				if (wasCorrected)
				{
					restrictedValue = new StringListValueEventArgs(new List<string>(correctedTileOrder));
				}
				else
				{
					restrictedValue = requestedVal;
				}
			}
			else
			{
				// A value of any other type is replaced by an empty list before the assert, so the
				// base restriction still receives a string-list value.
				restrictedValue = new StringListValueEventArgs();
				PriroraAssert.Fail($"AllTileSerialNumbersOrderFunction given invalid value of type {requestedVal.GetType()}");
			}
			
			return base.RestrictValue(restrictedValue);
		}
	}
}
