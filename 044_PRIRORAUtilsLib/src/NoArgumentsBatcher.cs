/*
 * Adapts Batcher to a callback that takes no arguments. Each RequestToCallAction adds a
 * placeholder item, and whenever the base class processes a batch, the wrapped action runs once
 * and ignores the batch contents.
 */
using System;
using System.Diagnostics;
namespace PRIRORA.UtilsLib
{
    public class NoArgumentsBatcher : Batcher<NoArgument>
    {
        /// <summary>
        /// A single shared instance serves every request, since the item carries no data.
        /// </summary>
        private static readonly NoArgument s_noArgument = new NoArgument();
        public NoArgumentsBatcher(string name, TraceSource trace, Action processBatchAction, int timeoutMilliseconds = 1000)
               : base(name, trace, GetBatchAction(processBatchAction), timeoutMilliseconds)
        {
        }
        private static Action<NoArgument[]> GetBatchAction(Action processBatchAction)
        {
            return (_) =>
            {
                processBatchAction();
            };
        }
        public void RequestToCallAction()
        {
            AddData(s_noArgument);
        }
    }
    public class NoArgument // This is used to drive the timer events, and has no information
    {
    }
}
