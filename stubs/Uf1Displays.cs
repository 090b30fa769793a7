// Stand-in for the UF1 screen drivers (Uf1LargeDisplay for the 480x272 screen, Uf1SmallDisplay
// for the 128x160 screen beside it), whose graphics protocol (the UF1 graphics objects and
// their messages) is not in the tree. They hold the members the UF1 tile (039 Uf1Tile) uses: the
// top switch state displayers it gives its switches, resend and dispose. They draw nothing and
// make no screen controls.
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.EvratixDisplay;
using PRIRORA.NetworkTypes;

namespace PRIRORA.LogitonixDisplay.DisplayControls
{
    /// <summary>
    /// A switch state displayer of a UF1 screen; it shows nothing.
    /// </summary>
    public sealed class Uf1SwitchStateDisplayer : IDisplayer
    {
        public void RequestPrepare(PrepareEventArgs e)
        {
        }

        public void RequestDisplayValue(ValueEventArgs e, bool? controlTouched = null, uint? msSinceControlInput = null)
        {
        }
    }

    public class Uf1LargeDisplay : IDisposable
    {
        private readonly Uf1SwitchStateDisplayer[] m_topSwitchStateDisplayers =
            { new Uf1SwitchStateDisplayer(), new Uf1SwitchStateDisplayer(), new Uf1SwitchStateDisplayer(), new Uf1SwitchStateDisplayer() };

        public Uf1LargeDisplay(PriroraDevice priroraDevice, QuanoVia quanoVia, AssignerRegularity regularity, int regular)
        {
        }

        /// <summary>
        /// The displayer of screen key 1 to 4 above the screen.
        /// </summary>
        public IDisplayer GetTopSwitchStateDisplayer(int screenKey) => m_topSwitchStateDisplayers[screenKey - 1];

        public void ResendLatestValues()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Uf1SmallDisplay : IDisposable
    {
        public Uf1SmallDisplay(PriroraDevice priroraDevice, QuanoVia quanoVia, AssignerRegularity regularity, int regular)
        {
        }

        public IDisplayer TopSwitchStateDisplayer { get; } = new Uf1SwitchStateDisplayer();

        public void ResendLatestValues()
        {
        }

        public void Dispose()
        {
        }
    }
}
