/// As these interfaces are embedded objects in an interaction, they must be closed and reopened
/// as JSON serialisations cannot happen whilst they are open. 
namespace PRIRORA.DisplayUtils.ConsoleConfig
{
	/// <summary>
	/// Closed and reopened around serialisation like the popup interface. The flags are settable,
	/// so the implementer keeps them consistent; the CanCopy summary ties it to CopyingInProgress.
	/// </summary>
	public interface IInterCancellingSelectedPathCollection
	{
		/// <summary>
		/// True if the current collection is selected
		/// </summary>
		bool IsCollectionSelected { get; set; }
		/// <summary>
		/// True if the current collection has editable paths
		/// </summary>
		bool HasPathsToEdit { get; set; }
		/// <summary>
		/// True if there is currently dragging in progress
		/// </summary>
		bool MovingInProgress { get; set; }
		/// <summary>
		/// True if there is currently copying in progress
		/// </summary>
		bool CopyingInProgress { get; set; }
		/// <summary>
		/// True if CopyingInProgress
		/// </summary>
		bool CanCopy { get; set; }
		/// <summary>
		/// Method which sets this <see cref="IInterCancellingSelectedPathCollection"/> as the current <see cref="IConfigContext"/> Selected path collection
		/// </summary>
		void SetAsCurrentSelectedPathCollection();
	}
}
