/// As these interfaces are embedded objects in an interaction, they must be closed and reopened
/// as JSON serialisations cannot happen whilst they are open. 
namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// Closed before serialising and reopened afterwards, since serialisation cannot happen while
	/// open.
	/// </summary>
	public interface IInterCancellingPopup
	{
		void Close();
		void Open();
	}
}
