/*
 * Defines display-only assigner functions that take no input. LegendFunction and
 * FormattedLegendFunction each create a helper control and assign it by name to another function,
 * with the given regularity, regular, index and location. Each copies the base colour the helper
 * receives and shows the legends it is prepared with: LegendFunction shows the whole list, and
 * FormattedLegendFunction shows the longest legend inserted into a format string.
 */
using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public partial class DisplayFunction : AssignerFunction
    {

        private static readonly string[] s_legends = {"DispLgnd"};

        /// <summary>
        /// Packs the name parts into a FunctionId and hands off to the constructor that takes an
        /// id.
        /// </summary>
        public DisplayFunction(string name, AssignerRegularity regularity, int regular, int index,
            string displayString,
            string altDisplayString = null, LedColourType baseColour = LedColourType.Green)
            : this(
                new FunctionId(name, regularity, regular, index),
                displayString,
                altDisplayString, baseColour)
        {
        }

        /// <summary>
        /// Left empty: input sent to this function is ignored.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {

        }
    }


    public class LegendFunction : AssignerFunction
    {
        private static readonly string[] s_legends = { "Lgnd" };

        public LegendFunction(string name, AssignerRegularity regularity, int regular, int index,
            string originalFunctionName, AssignerFunctionLocation originalFunctionLocation)
            : this(new FunctionId(name, regularity, regular, index), originalFunctionName, originalFunctionLocation)
        {

        }

        public LegendFunction(FunctionId functionId, string originalFunctionName, AssignerFunctionLocation originalFunctionLocation)
            : base(functionId, DisplayAs.StringList, new StringListValueEventArgs(), InputValidity.InputValid, 
                OutputValidity.OutputValid, DisplayUnits.None, LedColourType.Green, 
                true)
        {

            // The helper control's name is this function's name with "_HelperCtrl" appended.
            var helperControl = new AutoEventAssignerControl(functionId.Name + "_HelperCtrl", AssignerRegularity.NotSet,0,0);
            // The handler is attached before the assignment, so a PrepareChanged raised once the
            // helper is assigned already reaches it.
            helperControl.PrepareChanged += m_HelperControl_PrepareChanged;
            AddLegends(s_legends);
            Assigner.TheAssigner.AssignByName(helperControl,originalFunctionName,functionId.Regularity,functionId.Regular, functionId.Index, originalFunctionLocation);
        }

        void m_HelperControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            SetBaseColour(e.BaseColour, true);
            // Null legends are sent as an empty list rather than null. Otherwise the legends are
            // copied into a new list.
            SendToDisplays(e.Legends == null
                ? new StringListValueEventArgs()
                : new StringListValueEventArgs(
                    e.Legends.ToList()));
        }

        protected internal override void Input(ValueEventArgs e)
        {
        
        }
    }

    public class FormattedLegendFunction : AssignerFunction
    {
        private readonly string m_formatString;
        private static readonly TextValueEventArgs s_emptyStringValue = new TextValueEventArgs(string.Empty);
        private static readonly string[] s_legends = { "FmLg" };

        public FormattedLegendFunction(string name, AssignerRegularity regularity, int regular, int index, string originalFunctionName,
            AssignerFunctionLocation originalFunctionLocation, string formatString)
            : base(name, regularity, regular, index, DisplayAs.Text, s_emptyStringValue,
                InputValidity.InputValid, OutputValidity.OutputValid,
                DisplayUnits.None, LedColourType.Green, true)
        {
            m_formatString = formatString;
            
            var helperControl = new AutoEventAssignerControl(name + "_HelperCtrl", AssignerRegularity.NotSet, 0, 0);
            helperControl.PrepareChanged += m_helperControl_PrepareChanged;
            AddLegends(s_legends);
            Assigner.TheAssigner.AssignByName(helperControl, originalFunctionName, regularity, regular, index, originalFunctionLocation);
        }

        void m_helperControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            SetBaseColour(e.BaseColour, true);
            // The longest legend fills {0} using invariant culture, so the format "[{0}]" with
            // longest legend "Gain" shows "[Gain]". If the format string refers to an index above
            // 0, string.Format throws FormatException.
            var formattedLegend = string.Format(System.Globalization.CultureInfo.InvariantCulture, m_formatString, e.LongestLegend());
            SendToDisplays(new TextValueEventArgs(formattedLegend));
        }

        protected internal override void Input(ValueEventArgs e)
        {

        }
    }
    
}
