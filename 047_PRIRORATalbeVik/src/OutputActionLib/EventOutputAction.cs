/*
 * Output action carrying event data. Each read of Settings packs that data with the current armed,
 * one-shot and fired flags into new event args.
 */
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.TalbeVik.OutputActionLib
{
    public class EventOutputAction : OutputAction
    {
        public EventOutputAction(int uid, EventInfo data, bool armed, bool oneShot) : base(uid, data, armed, oneShot)
        {

        }

        public override OutputActionEventArgs Settings => 
            new EventOutputActionEventArgs(Data as EventInfo, Armed, OneShot, HasFired);
    }
}
