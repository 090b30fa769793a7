/*
 * An input action that fires when the incoming data equals its stored timecode.
 */
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class TimecodeInputAction : InputAction
    {
        public TimecodeInputAction(int uid, Timecode timecode, FireHandler fireHandler, bool enabled, bool oneShot)
            : base(uid, timecode, fireHandler, enabled, oneShot)
        {
        }

        public override InputActionEventArgs Settings => new TimecodeInputActionEventArgs(Data as Timecode, Armed, OneShot, HasFired);

        public override bool ShouldFire(IInputActionData inputData)
        {
            // Matching depends entirely on the input's Equals override, compared against the
            // stored Timecode. No type check is made first.
            return inputData.Equals(Data);
        }
    }
}
