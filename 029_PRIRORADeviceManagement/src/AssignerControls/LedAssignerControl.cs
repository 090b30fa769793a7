using System;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This is an output Assigner, which translates between communications and a particular
    /// output resource on a SUMO tile.
    /// The resource is usually an LED
    /// </summary>
    public class LedAssignerControl : AssignerControl
    {
        private readonly LedAssignerOutputHandler m_ledAssignerOutputHandler;

        /// <summary>
        /// Construct a LedAssignerControl
        /// </summary>
        /// <param name="name">Textual name (or name ID token)</param>
        /// <param name="regularity">Assigner regularity</param>
        /// <param name="regular">Which mapping pass to use</param>
        /// <param name="index">Index within mapping pass</param>
        /// <param name="tileLed">TileLed to drive</param>
        /// <param name="flags">Flags to alter handling of events</param>
        public LedAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
                                  TileLed tileLed, LedAssignerOutputHandler.Flags flags = LedAssignerOutputHandler.Flags.None) :
            base(name, regularity, regular, index)
        {
            // All prepare and display handling is passed to this handler, so flags given here
            // decide how the LED reacts.
            m_ledAssignerOutputHandler = new LedAssignerOutputHandler(tileLed, flags);
        }

        /// <summary>
        /// Prepare driver
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            m_ledAssignerOutputHandler.HandlePrepare(e);
        }

        /// <summary>
        /// Drive LED
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            m_ledAssignerOutputHandler.HandleDisplay(e);
        }
    }
}
