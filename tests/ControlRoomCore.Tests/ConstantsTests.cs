using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 018's shared sizes that the DAW port mapping (022 LayerToVirtualMidiPortMapper) and the
    /// UF1 channel ranges (041) rest on.
    /// </summary>
    public class ConstantsTests
    {
        [Fact]
        public void EachSelectablePluginDawHostOwnsAnEqualBlockOfTheMidiPorts()
        {
            // The data paths among the constants need the platform the program sets at start.
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Unset)
            {
                ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Linux);
            }

            // A control room core has 12 MIDI ports and 3 selectable plug-in DAW hosts (the
            // PluginMixers regulars), so each DAW owns 4 ports.
            Assert.Equal(ControlRoomConstants.PluginDawHostRegulars, AssignerRegularity.PluginMixers.AllRegulars());
            Assert.Equal(4, ControlRoomConstants.NumMidiPortsPerDaw);
        }
    }
}
