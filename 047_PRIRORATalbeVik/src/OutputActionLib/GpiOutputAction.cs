/*
 * Output action carrying a GPO collection. The constructor's enabled flag is passed to the base as
 * the armed state, and Settings builds new args each read.
 */
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.OutputActionLib;

namespace PRIRORA.TalbeVik.OutputActionLib
{
    public class GpiOutputAction : OutputAction
    {
        public GpiOutputAction(int uid, GpoCollection data, bool enabled, bool oneShot) : base(uid, data, enabled, oneShot)
        {

        }

        public override OutputActionEventArgs Settings => 
            new GpioOutputActionEventArgs(Data as GpoCollection, Armed, OneShot, HasFired);
    }
}
