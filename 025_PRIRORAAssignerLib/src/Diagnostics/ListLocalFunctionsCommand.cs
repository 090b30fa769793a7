/*
 * Console command that lists functions from a supplied results delegate, narrowed by the standard
 * switches and either exported to CSV or printed.
 */
using System.Linq;

using PRIRORA.CmdInterp;

namespace PRIRORA.AssignerLib.Diagnostics
{
    /// <summary>
    /// UnitGist console command for listing all of the current Functions.
    /// </summary>
    internal sealed class ListLocalFunctionsCommand : ListFunctionsCommand
    {
        private readonly ResultOutput.GetResults<AssignableFunction> m_getResults;

        public ListLocalFunctionsCommand(string cmdName, string cmdHelpString, ResultOutput.GetResults<AssignableFunction> getResults)
        {
            m_getResults = getResults;
            this.Cmd = new Cmd(cmdName, cmdHelpString, this.CommandCallback, StandardArguments.ToArray());
        }

        private void CommandCallback(UserArgumentValues args)
        {
            // Each call builds and disposes its own query, so filters from one run of the command
            // never carry over to the next.
            using (Query<AssignableFunction> query = new Query<AssignableFunction>(m_getResults))
            {
                this.AddFiltersToQuery(args, query);

                this.RunQueries(args, query);
            }
        }
    }
}
