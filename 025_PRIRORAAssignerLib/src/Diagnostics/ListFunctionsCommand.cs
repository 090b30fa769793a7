/*
 * Supplies the shared part of console commands that list assignable functions: four optional
 * switches plus a CSV file path, filtering of a Query from whichever switches were given, and
 * output either to a CSV file or to the console. Unlike the control listing, results are printed
 * query by query, and the level of detail depends on whether that query has any filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp.Csv;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    public abstract class ListFunctionsCommand
    {
        /// <summary>
        /// These names are the keys used to read the user's values back in AddFiltersToQuery, so
        /// each must match the name given to its SwitchValueArgument below.
        /// </summary>
        const string NameArgumentName = "name";
        const string RegularityArgumentName = "regularity";
        const string RegularArgumentName = "regular";
        const string IndexArgumentName = "index";

        protected static readonly Argument s_nameArgument = new SwitchValueArgument('n', NameArgumentName, "Function name enclosed in quotes.");
        protected static readonly Argument s_regularityArgument = new SwitchValueArgument('a', RegularityArgumentName, "Function AssignerRegularity.");
        protected static readonly Argument s_regularArgument = new SwitchValueArgument('r', RegularArgumentName, "Function regular.");
        protected static readonly Argument s_indexArgument = new SwitchValueArgument('i', IndexArgumentName, "Function index.");

        protected static IEnumerable<Argument> StandardArguments
        {
            get { return new[] { s_nameArgument, s_regularityArgument, s_regularArgument, s_indexArgument, CsvExtensions.FilePathArgument }; }
        }

        public Cmd Cmd { get; protected set; }

        /// <summary>
        /// Add any filters generated from the user arguments to the given query.
        /// </summary>
        /// <param name="args">User arguments.</param>
        protected virtual Query<AssignableFunction> AddFiltersToQuery(UserArgumentValues args, Query<AssignableFunction> query)
        {
            string functionName;
            AssignerRegularity regularity;
            int regular;
            int index;

            // A filter is added only for a switch that is present, and each one keeps only
            // functions matching its value. Names are matched as a case-sensitive substring.
            if (args.GetValueForArgument(NameArgumentName, out functionName))
            {
                query.AddFilter(functions => functions.Where(f => f.Id.Name.Contains(functionName)));
            }

            if (args.GetEnumValueForArgument(RegularityArgumentName, out regularity))
            {
                query.AddFilter(functions => functions.Where(f => f.Id.Regularity == regularity));
            }

            if (args.GetInt32ValueForArgument(RegularArgumentName, out regular))
            {
                query.AddFilter(functions => functions.Where(f => f.Id.Regular == regular));
            }

            if (args.GetInt32ValueForArgument(IndexArgumentName, out index))
            {
                query.AddFilter(functions => functions.Where(f => f.Id.Index == index));
            }

            return query;
        }

        public void RunQueries(UserArgumentValues args, params Query<AssignableFunction>[] queries)
        {
            // The export attempt uses the results of all queries together. If it succeeds, nothing
            // is printed.
            if (queries.SelectMany(q => q.Run()).TryExportToCsvFile(args))
            {
                return;
            }

            foreach (Query<AssignableFunction> q in queries)
            {
                // A query with no filters prints only each function and its list of controls,
                // while a filtered query prints the full Show output. Run is called again here, so
                // printing uses a fresh run rather than the one enumerated for the export attempt.
                Action<AssignableFunction> printer = q.NumFilters > 0 ? PrintVerboseFunctionDetails : (Action<AssignableFunction>)PrintSuccintFunctionDetails;
                ResultOutput.PrintInBlocks(q.Run(), printer);
            }
        }

        protected static void PrintVerboseFunctionDetails(AssignableFunction func)
        {
            func.Show("  ");
            Console.WriteLine();
        }

        protected static void PrintSuccintFunctionDetails(AssignableFunction func)
        {
            Console.WriteLine("{0}", func);
            Console.WriteLine("{0}", func.ListControls("    "));
        }
    }
}
