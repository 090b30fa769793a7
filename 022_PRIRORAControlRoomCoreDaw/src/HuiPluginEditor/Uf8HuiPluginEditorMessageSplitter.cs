/*
 * Spreads the special message over the scribbles by whole words, moving on to the next scribble
 * when a word no longer fits in the current one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    public class Uf8HuiPluginEditorMessageSplitter : HuiPluginEditorMessageSplitter
    {
        public Uf8HuiPluginEditorMessageSplitter(string scribbleFunctionNamePrefix, AssignerRegularity functionRegularity,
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
        /// Splits on spaces, dropping empty entries, so runs of spaces collapse. Scribbles are
        /// filled in order, each placed word is followed by a space, and exactly
        /// ScribbleFunctions.Count strings come back, with unused ones empty. E.g. with scribbles
        /// of 17, "COMPRESSOR ATTACK RELEASE" gives "COMPRESSOR " at 11 characters; 11 + 6 = 17
        /// fits, so ATTACK joins it; then 18 + 7 &gt; 17 puts RELEASE in scribble 2.
        /// </summary>
        protected override List<string> FormatMessage(string inputMessage)
        {
            var formattedStrings = Enumerable.Repeat(string.Empty, ScribbleFunctions.Count).ToArray();
            var maxScribbleLength = ScribbleLength;
            var allStrIndex = 0;
            foreach (var fromSpaceInputItem in inputMessage.Split(new [] {' '}, StringSplitOptions.RemoveEmptyEntries))
            {
                Trace.TraceEvent(TraceEventType.Information, 0, 
                                 $"FormatMessage(UF8) processing \"{fromSpaceInputItem}\"");
                if (allStrIndex < formattedStrings.Length)
                {
                    // A word longer than a whole scribble is skipped with an error trace, and the
                    // next word still tries the current scribble.
                    if (fromSpaceInputItem.Length > maxScribbleLength)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0,
                                         $"FormatMessage(UF8) bad segment length for '{fromSpaceInputItem}': it exceeds the scribble length {ScribbleLength}");
                    }
                    else if ((formattedStrings[allStrIndex].Length + fromSpaceInputItem.Length) <=
                             maxScribbleLength)
                    {
                        formattedStrings[allStrIndex] += fromSpaceInputItem + " ";
                    }
                    else 
                    { 
                        // Current scribble is full so let's write to the next if we can
                        if (++allStrIndex < formattedStrings.Length)
                        {
                            // Only the next scribble is tried. Past the last scribble this word is
                            // dropped, and each later word reaches the out-of-space trace below.
                            formattedStrings[allStrIndex] += fromSpaceInputItem + " ";                                                        
                        }
                    }
                }
                else
                {
                    // Scribbles exceeded
                    Trace.TraceEvent(TraceEventType.Error, 0, $"FormatMessag(UF8) ran out of space when processing \"{fromSpaceInputItem}\"");                    
                }                
            }

            Trace.TraceEvent(TraceEventType.Information, 0, $"FormatMessage returning \"{formattedStrings.AsString()}\" from \"{inputMessage}\"");            
            return formattedStrings.ToList();
        }
    }
}
