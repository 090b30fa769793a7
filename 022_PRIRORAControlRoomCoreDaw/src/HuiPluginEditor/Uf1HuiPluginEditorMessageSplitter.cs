/*
 * Splits the special message for the smaller display into fixed-width chunks, one per scribble,
 * after swapping any insert-select message for a fixed prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    public class Uf1HuiPluginEditorMessageSplitter : HuiPluginEditorMessageSplitter
    {
        private const string Uf1SelectInsertMessage = "USE SMALL SCREEN V-POT TO SELECT INSERT";

        public Uf1HuiPluginEditorMessageSplitter(string scribbleFunctionNamePrefix, AssignerRegularity functionRegularity,
                                                 int functionRegular, int numberOfScribbles,
                                                 int scribbleLength, FunctionId specialMessageStringFunctionId)
            : base(
                  scribbleFunctionNamePrefix,
                  functionRegularity,
                  functionRegular,
                  numberOfScribbles,
                  scribbleLength,
                  specialMessageStringFunctionId
             )
        {
        }

        /// <summary>
        /// Cuts the text into consecutive ScribbleLength-character pieces without regard to words,
        /// and always returns exactly ScribbleFunctions.Count entries, padding with empty strings.
        /// E.g. with 4 scribbles of 19, a 40-character message gives pieces of 19, 19 and 2
        /// characters plus one empty string; characters past 4 × 19 = 76 are not shown.
        /// </summary>
        protected override List<string> FormatMessage(string inputMessage)
        {
            var result = new List<string>();

            // Insert-select messages are replaced before splitting, so the prompt is what gets cut
            // into pieces.
            if (PluginMessageUtils.IsInsertSelectMessage(inputMessage))
            {
                inputMessage = Uf1SelectInsertMessage;
            }

            var nextStartInd = 0;
            for (var i = 0; i < ScribbleFunctions.Count; i++)
            {
                var segmentLength = Math.Min(inputMessage.Length - nextStartInd, ScribbleLength);
                if (segmentLength > 0)
                {
                    var messageSegment = inputMessage.Substring(nextStartInd, segmentLength);
                    result.Add(messageSegment);
                }
                else
                {
                    result.Add("");
                }

                nextStartInd = nextStartInd + ScribbleLength;
            }

            return result;
        }
    }
}
