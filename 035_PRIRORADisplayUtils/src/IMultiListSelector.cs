using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// For cross-linking filterable linked multi-lists
	/// </summary>
	public interface IMultiListSelector
	{
		/// <summary>
		/// Called with the index of the changed list and the items added and removed, so linked
		/// lists can update.
		/// </summary>
		void RefreshSelections(int listIndex, IList added, IList removed);
		/// <summary>
		/// Raised after selections change so the other linked lists can refresh.
		/// </summary>
		event EventHandler SelectionsChanged;
	}

}
