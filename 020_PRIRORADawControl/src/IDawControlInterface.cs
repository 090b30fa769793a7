/*
 * Gives holders a settable DAW protocol handler and connection manager.
 */
namespace PRIRORA.DawControl
{
	public interface IDawControlInterface
	{
		DawProtocolHandler DawProtocolHandler { get; set; }
		DawControlProtocolConnectionManager DawControlProtocolConnectionManager { get; set; }
	}
}
