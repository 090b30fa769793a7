/*
 * Provides an optional -f switch that listing commands can declare, and an extension that writes a
 * sequence of results to that CSV file when the switch was given. The columns are the element
 * type's readable, non-indexed public instance properties, found by reflection. ValueOf and Escape
 * turn each property into one cell, quoting it only where needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PRIRORA.CmdInterp.Csv
{
    /// <summary>
    /// Lets a listing command write its results to a CSV file instead of the console.
    /// </summary>
    public static class CsvExtensions
    {
        private const string FilePathArgumentName = "file";

        public static readonly Argument FilePathArgument = new SwitchValueArgument('f', FilePathArgumentName, "Write the results to this CSV file instead of the console.");

        /// <summary>
        /// When the user gave a file, writes one row per result, with a column for each public
        /// property, and answers true; otherwise answers false and writes nothing.
        /// </summary>
        public static bool TryExportToCsvFile<T>(this IEnumerable<T> results, UserArgumentValues args)
        {
            // A missing or blank file value leaves the results unwritten, so the caller can show
            // them itself.
            if (!args.GetValueForArgument(FilePathArgumentName, out string path) || string.IsNullOrWhiteSpace(path))
                return false;

            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            try
            {
                int rows = 0;
                // The header row is written even when results is empty, and the sequence is
                // enumerated only here, while the writer is open.
                using (var writer = new StreamWriter(path))
                {
                    writer.WriteLine(string.Join(",", properties.Select(p => Escape(p.Name))));
                    foreach (T result in results)
                    {
                        writer.WriteLine(string.Join(",", properties.Select(p => Escape(ValueOf(p, result)))));
                        rows++;
                    }
                }
                Console.WriteLine("Wrote {0} rows to {1}", rows, path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                Console.WriteLine("Could not write {0}: {1}", path, e.Message);
            }
            // Answers true even when the file could not be written, because that error has already
            // been reported.
            return true;
        }

        private static string ValueOf(PropertyInfo property, object item)
        {
            try
            {
                return Convert.ToString(property.GetValue(item), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (TargetInvocationException e)
            {
                // GetValue wraps a throwing getter in TargetInvocationException, and the getter's
                // message becomes the cell's text.
                return e.InnerException?.Message;
            }
        }

        private static string Escape(string text)
        {
            text ??= string.Empty;
            // Quotes only cells that hold a comma, quote or line break, and doubles inner quotes:
            // say "hi" becomes "say ""hi""".
            return text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
