using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    /// <summary>
    /// Base of the functions whose value is a regularity and regular (such as the UF1 master strip
    /// selection). Unlike ReadonlyRegularityRegularAssignerFunction it keeps input enabled, so the
    /// derived function decides what an input does.
    /// </summary>
    public abstract class RegularityRegularAssignerFunction : DisableableAssignerFunction
    {
        protected RegularityRegularAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                                    RegularityRegularValueEventArgs initialValue = null,
                                                    LedColourType baseColour = LedColourType.Blue,
                                                    string[] legends = null)
            : base(name, regularity, regular, index, DisplayAs.RegularityRegular,
                   initialValue ?? RegularityRegularValueEventArgs.NotSet, baseColour: baseColour)
        {
            if (legends != null)
            {
                AddLegends(legends);
            }
        }

        /// <summary>
        /// Sends the regularity and regular to all displays.
        /// </summary>
        public void SendValue(RegularityRegularValueEventArgs newValue)
        {
            SendToDisplays(newValue);
        }
    }
}
