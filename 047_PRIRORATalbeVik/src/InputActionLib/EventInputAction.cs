/*
 * An input action keyed on an event. It fires when the incoming data is an EventInfo that compares
 * equal to the stored event, and it reports its settings as event-specific args.
 */
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class EventInputAction : InputAction
    {
        public override InputActionEventArgs Settings => new EventInputActionEventArgs(Data as EventInfo, Armed, OneShot, HasFired);

        public EventInputAction(int uid, EventInfo data, FireHandler fireHandler, bool armed, bool oneShot) : base(uid, data, fireHandler, armed, oneShot)
        {
        }

        public override bool ShouldFire(IInputActionData inputData)
        {
            // Input that is not an EventInfo, including null, never matches.
            return (inputData as EventInfo) != null && inputData.CompareTo(Data) == 0;
        }
    }
}
