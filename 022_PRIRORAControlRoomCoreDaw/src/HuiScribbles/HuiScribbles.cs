/*
 * Creates the scribble handling for every DAW layer. For each DAW regular, it creates a
 * ScribblesManager for each virtual MIDI port in that DAW's range. It then assigns that port's
 * Flip.InputReceive control to its Flip.InputNotify function at Session regularity.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class HuiScribbles
    {
        public HuiScribbles()
        //-------------------
        {
            var allLayerRegulars = AssignerRegularityHelper.AllRegulars(NetworkTypes.AssignerRegularity.Daw);
            foreach (var layerRegular in allLayerRegulars)
            {
                InitScribblesManagerForDaw(layerRegular);
            }
        }

        private void InitScribblesManagerForDaw(int daw)
        //-------------------------------------------
        {
            var allScribblesRegulars = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(daw);
            foreach (var scribblesRegular in allScribblesRegulars)
            {
                // The manager's constructor creates this port's Flip.InputReceive control, so the
                // control exists before the assignment below.
                new ScribblesManager(scribblesRegular);
                Assigner.TheAssigner.AssignById(new ControlId("Flip.InputReceive", AssignerRegularity.Session, scribblesRegular), 
                                                new FunctionId("Flip.InputNotify", AssignerRegularity.Session, scribblesRegular));
            }
        }

    }
}
