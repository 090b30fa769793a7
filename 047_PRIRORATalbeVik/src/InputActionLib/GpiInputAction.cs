/*
 * An input action keyed on a GPI collection. It fires when the incoming data is a GpiCollection
 * that shares any member with the stored collection, as judged by ContainsAnyOfThese. It can also
 * record the uid of the port it came from.
 */
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public class GpiInputAction : InputAction
    {
        public GpiInputAction(int uid, GpiCollection gpiCollection, FireHandler fireHandler, bool enabled, bool oneShot) : base(uid, gpiCollection, fireHandler, enabled, oneShot)
        {
        }

        public int? OriginatingPortUid { get; set; }

        public override InputActionEventArgs Settings => new GpioInputActionEventArgs(Data as GpiCollection, Armed, OneShot, HasFired);

        public override bool ShouldFire(IInputActionData inputData)
        {
            // The cast holds because the constructor accepts only a GpiCollection as its data.
            return (inputData is GpiCollection comparisonGpis) && ((GpiCollection) Data).ContainsAnyOfThese(comparisonGpis);
        }
    }
}
