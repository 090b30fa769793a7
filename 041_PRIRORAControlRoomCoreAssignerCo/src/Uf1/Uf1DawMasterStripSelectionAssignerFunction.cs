/*
 * A master strip selection function for a DAW that only sends output to displays and rejects all
 * input.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    using AssignerLib;
    using System;
    using NetworkTypes;

    public class Uf1DawMasterStripSelectionAssignerFunction : Uf1MasterStripSelectionAssignerFunction
    {
        /// <summary>
        /// Eight strips for each MIDI port of a DAW, times the number of ports each DAW has.
        /// </summary>
        private static readonly int s_maxDisplayStrips = 8 * ControlRoomCore.Constants.ControlRoomConstants.NumMidiPortsPerDaw;

        public Uf1DawMasterStripSelectionAssignerFunction(string name, int dawRegular, AssignerRegularity outputRegularity, string[] legends = null)
            : base(name, dawRegular, outputRegularity, s_maxDisplayStrips, legends)
        {
            // warning, this doesn't take input so must only have outputs assigned!
        }

        /// <summary>
        /// Any input throws, so this function can have outputs assigned but no inputs.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
            throw new InvalidOperationException("Uf1DawMasterStripSelectionAssignerFunction does not accept input.");
        }
    }
}
