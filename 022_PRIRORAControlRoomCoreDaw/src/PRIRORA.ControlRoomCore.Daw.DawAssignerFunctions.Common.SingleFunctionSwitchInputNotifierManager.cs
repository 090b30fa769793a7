using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw
{
/// <summary>
/// Manages input notifier functionality for switch functions. This version uses a single DawFunction to send the switch state for the 
/// function to all DAWs.
/// </summary>
public class SingleFunctionSwitchInputNotifierManager:SwitchInputNotifierManager
{
	public SingleFunctionSwitchInputNotifierManager(SwitchEventType[] notifiableSwitchEventTypes)
		: base(notifiableSwitchEventTypes)
	{
	}


	/// <summary>
	/// Only one notifier function may be added; a second call fails the assertion instead of
	/// replacing the first.
	/// </summary>
	public override void AddInputNotifierFunction(SwitchValueSenderAssignerFunction notifierFunction)
	{
		PriroraAssert.Assert(m_notifierFunction == null);

		m_notifierFunction = notifierFunction;
	}


	/// <summary>
	/// The source regular is ignored because the single function sends the switch state to every
	/// display.
	/// </summary>
	protected override void SendSwitchNotificationViaFunctions(int sourceRegular, SwitchValueEventArgs switchArgs)
	{
		// Throws if no notifier function was added before a switch notification arrives.
		m_notifierFunction.SendToDisplays(switchArgs);
	}


	private SwitchValueSenderAssignerFunction m_notifierFunction;
}
}
