/*
 * Builds the shared part of console commands that list assignable controls: four optional switches
 * plus a CSV file path argument, filtering of a Query from whichever switches the user gave, and
 * output of the results either to a CSV file or to the console. Derived commands build their Cmd
 * from StandardArguments, call AddFiltersToQuery, then pass the query to RunQueries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp.Csv;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    public abstract class ListControlsCommand
    {
        /// <summary>
        /// These names are the keys read back in AddFiltersToQuery, so each must match the name
        /// given to its SwitchValueArgument below.
        /// </summary>
        const string NameArgumentName = "name";
        const string RegularityArgumentName = "regularity";
        const string RegularArgumentName = "regular";
        const string IndexArgumentName = "index";

        protected static readonly Argument s_nameArgument = new SwitchValueArgument('n', NameArgumentName, "Control name enclosed in quotes.");
        protected static readonly Argument s_regularityArgument = new SwitchValueArgument('a', RegularityArgumentName, "Control AssignerRegularity.");
        protected static readonly Argument s_regularArgument = new SwitchValueArgument('r', RegularArgumentName, "Control regular.");
        protected static readonly Argument s_indexArgument = new SwitchValueArgument('i', IndexArgumentName, "Control index.");

        protected static IEnumerable<Argument> StandardArguments
        {
            // A new array is built on each get; the CSV path argument is what lets RunQueries
            // export instead of printing.
            get { return new[] { s_nameArgument, s_regularityArgument, s_regularArgument, s_indexArgument, CsvExtensions.FilePathArgument }; }
        }

        public Cmd Cmd { get; protected set; }

        /// <summary>
        /// Add any filters generated from the user arguments to the given query.
        /// </summary>
        /// <param name="args">User arguments.</param>
        protected virtual Query<AssignableControl> AddFiltersToQuery(UserArgumentValues args, Query<AssignableControl> query)
        {
            string controlName;
            AssignerRegularity regularity;
            int regular;
            int index;

            // Each switch is optional, and one the user left out adds no filter. The name test is
            // a case-sensitive substring match, so "Gen" matches a control named "AuxGen".
            if (args.GetValueForArgument(NameArgumentName, out controlName))
            {
                query.AddFilter(controls => controls.Where(c => c.Id.Name.Contains(controlName)));
            }

            if (args.GetEnumValueForArgument(RegularityArgumentName, out regularity))
            {
                query.AddFilter(controls => controls.Where(c => c.Id.Regularity == regularity));
            }

            if (args.GetInt32ValueForArgument(RegularArgumentName, out regular))
            {
                query.AddFilter(controls => controls.Where(c => c.Id.Regular == regular));
            }

            if (args.GetInt32ValueForArgument(IndexArgumentName, out index))
            {
                query.AddFilter(controls => controls.Where(c => c.Id.Index == index));
            }

            return query;
        }

        public static void RunQueries(UserArgumentValues args, params Query<AssignableControl>[] queries)
        {
            // SelectMany is deferred, so the queries run when the export attempt enumerates the
            // results and run again when ToArray builds the array for printing.
            IEnumerable<AssignableControl> results = queries.SelectMany(q => q.Run());

            if (results.TryExportToCsvFile(args))
            {
                return;
            }

            ResultOutput.PrintInBlocks(results.ToArray(), PrintControlDetails);
        }

        protected static void PrintControlDetails(AssignableControl con)
        {
            Console.WriteLine("{0}", con);
            Console.WriteLine("{0}", con.GetFunctionAsString());
        }
    }
}
