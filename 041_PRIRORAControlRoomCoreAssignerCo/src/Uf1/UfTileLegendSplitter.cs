/*
 * Splits a control's legend across two text lines of a UF tile, sending each part through its own
 * read-only string function whenever the control is prepared. A legend up to the combined line
 * lengths is chosen. A blank result clears both lines, and one that fits the top line goes there
 * alone. A longer legend is broken at the last space the top line can hold, or at the top line's
 * length if there is none, and the bottom part is cut to its own limit.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    public class UfTileLegendSplitter
    {
        private const int MinAllowableSegmentLen = 4;

        private int m_maxTopSegmentLen;
        private int m_maxBotSegmentLen;

        private readonly ReadonlyStringAssignerFunction m_firstLineTextFunc;
        private readonly ReadonlyStringAssignerFunction m_secondLineTextFunc;

        public UfTileLegendSplitter(string controlName, string firstLineFunctionName, string secondLineFunctionName,
            AssignerRegularity regularity, int regular, int index, int maxTopSegmentLen, int maxBotSegmentLen)
        {
            // Both lines must allow at least four characters.
            PriroraAssert.Assert(maxTopSegmentLen >= MinAllowableSegmentLen);
            PriroraAssert.Assert(maxBotSegmentLen >= MinAllowableSegmentLen);

            m_maxTopSegmentLen = maxTopSegmentLen;
            m_maxBotSegmentLen = maxBotSegmentLen;

            m_firstLineTextFunc = new ReadonlyStringAssignerFunction(firstLineFunctionName, regularity, regular, index);
            m_secondLineTextFunc = new ReadonlyStringAssignerFunction(secondLineFunctionName, regularity, regular, index);

            new EventAssignerControl(controlName, regularity, regular, index).PrepareChanged += CtrlPrepareChanged;
        }

        private void CtrlPrepareChanged(object sender, PrepareEventArgs e)
        {
            // Both lines together bound the legend, so a legend that fits the combined length can
            // still need a split.
            var longEnoughLegend = e.LegendNotLongerThan(m_maxTopSegmentLen + m_maxBotSegmentLen, false);
            if (string.IsNullOrWhiteSpace(longEnoughLegend))
            {
                m_firstLineTextFunc.SendValue(string.Empty);
                m_secondLineTextFunc.SendValue(string.Empty);
                return;
            }
            if (longEnoughLegend.Length <= m_maxTopSegmentLen)
            {
                m_firstLineTextFunc.SendValue(longEnoughLegend);
                m_secondLineTextFunc.SendValue(string.Empty);
                return;
            }

            var longEnoughLegendAsChars = longEnoughLegend.ToCharArray();
            var secondLineStart = m_maxTopSegmentLen - 1;
            var foundSpace = false;
            // Searches backward from the last top-line index down to index 1. With a top limit of
            // 6 and "Low Cut Freq", the space at index 3 is found, giving "Low" and "Cut Freq"; a
            // bottom limit of 6 then cuts the bottom to "Cut Fr".
            while (secondLineStart > 0)
            {
                if (longEnoughLegendAsChars[secondLineStart] == ' ')
                {
                    foundSpace = true;
                    break;
                }
                secondLineStart--;
            }
            if (!foundSpace)
                secondLineStart = m_maxTopSegmentLen;
            var topSegmentString = longEnoughLegend.Substring(0, secondLineStart).Trim();
            var bottomSegmentString = longEnoughLegend.Substring(secondLineStart).Trim();
            if (bottomSegmentString.Length > m_maxBotSegmentLen)
                bottomSegmentString = bottomSegmentString.Substring(0, m_maxBotSegmentLen);

            m_firstLineTextFunc.SendValue(topSegmentString);
            m_secondLineTextFunc.SendValue(bottomSegmentString);
        }
    }
}
