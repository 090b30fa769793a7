using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors
{
    /// <summary>
    /// Mirrors a function (as StraightThroughFunction does) but labels it with the text another
    /// function shows, such as a layer select key showing what its layer targets. While that text
    /// is empty the original legends show.
    /// </summary>
    public class LegendReplaceFunction : StraightThroughFunction
    {
        private readonly EventAssignerControl m_legendTextControl;

        public LegendReplaceFunction(string functionName, FunctionId originalFunctionId, LedColourType? overrideColour,
                                     FunctionId legendTextFunctionId)
            : base(functionName, originalFunctionId, overrideColour)
        {
            m_legendTextControl = new EventAssignerControl(functionName + ".LegendTextControl",
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index);
            m_legendTextControl.DisplayChanged += LegendTextControlDisplayChanged;
            Assigner.TheAssigner.AssignById(m_legendTextControl, legendTextFunctionId);
        }

        private void LegendTextControlDisplayChanged(object sender, ValueEventArgs e)
        {
            var legendText = (e as TextValueEventArgs)?.TxtValue;
            SetOverrideLegends(string.IsNullOrEmpty(legendText) ? null : new[] { legendText });
        }
    }
}
