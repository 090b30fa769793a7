/*
 * Base for splitters that take one special message string and spread it over a fixed set of
 * numbered scribble functions. The constructor subscribes an automatic control to the given
 * special message function and creates one read-only string function per scribble. Whenever that
 * control gets a text display value, the subclass's FormatMessage cuts the text into pieces, which
 * are sent to scribble 1, 2, 3 and so on, in order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    /// <summary>
    ///     The user's DAW sends plugin editor messages to the displays as long strings of text.
    ///     This class splits these messages between the various scribbles, so that they are all
    ///     displayed on a single line squeezed across the separate scribble displays
    /// </summary>
    public abstract class HuiPluginEditorMessageSplitter
    {
        protected HuiPluginEditorMessageSplitter(string scribbleFunctionNamePrefix,
                                                 AssignerRegularity functionRegularity,
                                                 int functionRegular, int numberOfScribbles,
                                                 int scribbleLength,
                                                 FunctionId specialMessageStringFunctionId)
        {
            // There must be more than one scribble to split over; a count below two fails this
            // assert.
            PriroraAssert.Assert(numberOfScribbles > 1);
            ScribbleLength = scribbleLength;

            var subscriber = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic, 0);

            subscriber.DisplayChanged += ScribCtrlDisplayChanged;
            Assigner.TheAssigner.AssignById(subscriber, specialMessageStringFunctionId);

            // Scribble numbers start at 1, and each function name is the prefix followed by that
            // number, e.g. prefix "Uf1HuiPluginEditorSpecialMessage" with 4 scribbles gives names
            // ending in 1 to 4.
            for (var scribbleNum = 1; scribbleNum <= numberOfScribbles; scribbleNum++)
            {
                ScribbleFunctions.Add(scribbleNum,
                                      new ReadonlyStringAssignerFunction(
                                                                         string.Format(
                                                                                       "{0}{1}",
                                                                                       scribbleFunctionNamePrefix,
                                                                                       scribbleNum),
                                                                         functionRegularity,
                                                                         functionRegular,
                                                                         0,
                                                                         string.Empty));
            }
        }

        /// <summary>
        /// Values that are not text are ignored. Pieces go out in order from scribble 1; a list
        /// longer than the scribble count would make the dictionary lookup throw, and a shorter one
        /// leaves the later scribbles unchanged.
        /// </summary>
        private void ScribCtrlDisplayChanged(object sender, ValueEventArgs e)
        {
            var textValueEventArgs = e as TextValueEventArgs;
            if (textValueEventArgs != null)
            {
                var scribbleNum = 1;
                foreach (var msg in FormatMessage(textValueEventArgs.TxtValue))
                {
                    ScribbleFunctions[scribbleNum++]
                        .SendToDisplays(new TextValueEventArgs(msg));
                }
            }
        }

        /// <summary>
        /// Must return at most one string per scribble, first piece first; both subclasses here
        /// return exactly ScribbleFunctions.Count strings.
        /// </summary>
        protected abstract List<string> FormatMessage(string inputMessage);

        /// <summary>
        /// Keyed by scribble number, from 1 up to the count given to the constructor.
        /// </summary>
        protected Dictionary<int, AssignerFunction> ScribbleFunctions { get; } =
            new Dictionary<int, AssignerFunction>();

        protected static SeverityTraceSource Trace { get; } =
            new SeverityTraceSource(nameof(HuiPluginEditorMessageSplitter), SourceLevels.Warning);

        /// <summary>
        /// Maximum number of characters per scribble that subclasses use when cutting the message.
        /// </summary>
        protected int ScribbleLength { get; }
    }
}
