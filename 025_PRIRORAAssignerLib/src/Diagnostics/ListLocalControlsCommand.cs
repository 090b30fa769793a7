/*
 * Console command that lists controls taken from a supplied results delegate, filtered by the
 * standard name, regularity, regular and index switches, with optional CSV export.
 */
using System.Linq;

using PRIRORA.CmdInterp;

namespace PRIRORA.AssignerLib.Diagnostics
{
    /// <summary>
    /// UnitGist console command for listing all of the current Controls.
    /// </summary>
    internal sealed class ListLocalControlsCommand : ListControlsCommand
    {
        private readonly ResultOutput.GetResults<AssignableControl> m_getResults;

        public ListLocalControlsCommand(string cmdName, string cmdHelpString, ResultOutput.GetResults<AssignableControl> getResults)
        {
            m_getResults = getResults;
            this.Cmd = new Cmd(cmdName, cmdHelpString, this.CommandCallback, StandardArguments.ToArray());
        }

        private void CommandCallback(UserArgumentValues args)
        {
            // The query is disposed once results are exported or printed, so it must not be kept
            // beyond this block.
            using (Query<AssignableControl> query = new Query<AssignableControl>(m_getResults))
            {
                this.AddFiltersToQuery(args, query);

                RunQueries(args, query);
            }
        }
    }
}
