/*
 * Creates one FineModeFunctions for every regular of the LayerFSends regularity, then one for
 * every regular of LayerBTestPage. The instances are not kept in fields; their work happens
 * through the controls they assign and the handlers they attach.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.FineMode
{
    public class HuiFineMode
    {
        public HuiFineMode()
        {
            var regularRange = AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerFSends);
            foreach (var i in regularRange)
            {
                var fn = new FineModeFunctions(i,AssignerRegularity.LayerFSends);
            }
            
            var regularRange2 = AssignerRegularityHelper.AllRegulars(AssignerRegularity.LayerBTestPage);
            foreach (var i in regularRange2)
            {
                var fn = new FineModeFunctions(i,AssignerRegularity.LayerBTestPage);
            }
        }
    }
}
