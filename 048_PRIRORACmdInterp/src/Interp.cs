/*
 * Runs typed command lines against a tree of levels rooted at an unnamed CmdLevel, and keeps the
 * level the user has entered from one line to the next. Execute loads a line into shared cursor
 * state (m_line, m_position) under a lock, walks level names down to a command, fills that
 * command's declared arguments from the tokens and invokes it. The token readers are public, so a
 * handler can go on consuming the same line. CmdInterpLoop feeds Execute first from a batch file
 * and then from Console.In, until EXIT sets the exit flag or the input ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The typed-command interpreter behind the console and the telnet prompt. Parts register
    /// their commands and levels on it; CmdInterpLoop reads lines from Console.In and runs them.
    /// While a command runs, its handler may read the rest of the typed line token by token
    /// (GetToken, GetBoolean, RestOfLine, EndOfLine).
    /// </summary>
    public class Interp
    {
        private readonly CmdLevel m_root = new CmdLevel(string.Empty, "Commands");
        /// <summary>
        /// Guards the shared line and position, so that lines executed from different threads
        /// cannot interleave their tokens.
        /// </summary>
        private readonly object m_executeLock = new object();
        private CmdLevel m_currentLevel;
        private TextWriter m_writer;
        private string m_line = string.Empty;
        /// <summary>
        /// Cursor into m_line; each reader skips spaces from here and moves it forward.
        /// </summary>
        private int m_position;
        private bool m_exitRequested;

        public Interp()
        {
            m_currentLevel = m_root;
        }

        public static Interp Instance => Singleton<Interp>.Instance;

        public TraceSource Trace { get; } = new TraceSource("CmdInterp", SourceLevels.Error);

        public string RootPrompt { get; set; } = string.Empty;

        /// <summary>
        /// With RootPrompt "app" and the user in level IP under NET, this gives "app/NET/IP&gt; ";
        /// at the root it gives "app&gt; ".
        /// </summary>
        public string Prompt => RootPrompt + (m_currentLevel == m_root ? string.Empty : "/" + m_currentLevel.Path) + "> ";

        private TextWriter Writer => m_writer ?? Console.Out;

        /// <summary>
        /// Where the interpreter writes its prompt and its own messages; commands write to the
        /// console.
        /// </summary>
        public void SetWriter(TextWriter writer)
        {
            m_writer = writer;
        }

        public void AddCmd(Cmd cmd) => m_root.AddCmd(cmd);

        public CmdLevel FindOrAddLevel(string name, string help = "") => m_root.FindOrAddLevel(name, help);

        public void AddExitCommand()
        {
            // The name is all capitals, so Matches accepts only the whole word EXIT, in any case.
            m_root.AddCmd(new Cmd("EXIT", "Leave the command interpreter.", () => m_exitRequested = true));
        }

        /// <summary>
        /// Runs the commands of the file named after the batch switch on the program's command
        /// line, then each line read from Console.In, until EXIT or the end of the input.
        /// </summary>
        public void CmdInterpLoop(string[] programArgs, string batchFileSwitch)
        {
            // With program arguments ["-b", "setup.txt"] and switch "-b", the batch file is
            // setup.txt; the switch is matched ignoring case.
            string batchFile = GetSwitchArgValue(programArgs, batchFileSwitch, true);
            if (!string.IsNullOrEmpty(batchFile))
            {
                try
                {
                    foreach (string line in File.ReadAllLines(batchFile))
                    {
                        // An EXIT inside the batch file skips the remaining lines, and because the
                        // flag stays set it also skips the console loop.
                        if (m_exitRequested)
                            return;
                        Writer.WriteLine(Prompt + line);
                        Execute(line);
                    }
                }
                catch (IOException e)
                {
                    Writer.WriteLine("Could not read batch file {0}: {1}", batchFile, e.Message);
                }
            }

            while (!m_exitRequested)
            {
                Writer.Write(Prompt);
                Writer.Flush();
                // ReadLine returns null at the end of the input, which ends the loop just as EXIT
                // does.
                string line = Console.In.ReadLine();
                if (line == null)
                    break;
                Execute(line);
            }
        }

        /// <summary>
        /// Runs one typed line from the level the user is in.
        /// </summary>
        public void Execute(string line)
        {
            lock (m_executeLock)
            {
                m_line = line ?? string.Empty;
                m_position = 0;
                try
                {
                    ExecuteTokens();
                }
                catch (Exception e)
                {
                    // Any exception from a handler is traced with its stack and reported briefly,
                    // and the loop then goes on to the next line.
                    Trace.TraceEvent(TraceEventType.Error, 0, "Command '{0}' failed: {1}", line, e);
                    Writer.WriteLine("Command failed: {0}", e.Message);
                }
                finally
                {
                    Writer.Flush();
                }
            }
        }

        private void ExecuteTokens()
        {
            string token = GetToken();
            // A blank line, or one that starts with an empty quoted token, does nothing.
            if (token.Length == 0)
                return;

            // These words are checked before any command, so a command named HELP or ? is never
            // run from a typed line.
            switch (token.ToUpperInvariant())
            {
                case "?":
                case "HELP":
                    ShowHelp();
                    return;
                case "..":
                    // Levels added to the root have it as Parent; the root has none, so .. at the
                    // top stays there.
                    m_currentLevel = m_currentLevel.Parent ?? m_root;
                    return;
                case "/":
                    m_currentLevel = m_root;
                    return;
            }

            CmdLevel level = m_currentLevel;
            while (true)
            {
                // Each pass resolves one token in the level reached so far: for "net ip show", net
                // is looked up at the current level, ip inside net, and show inside ip.
                Cmd cmd = level.Find(token);
                if (cmd == null)
                {
                    Writer.WriteLine("Unknown command '{0}'. Type HELP for the commands here.", token);
                    return;
                }
                if (cmd is CmdLevel subLevel)
                {
                    // A level name with nothing after it enters that level instead of running
                    // anything.
                    if (EndOfLine())
                    {
                        m_currentLevel = subLevel;
                        return;
                    }
                    level = subLevel;
                    token = GetToken();
                    continue;
                }
                Run(cmd);
                return;
            }
        }

        private void Run(Cmd cmd)
        {
            var values = new UserArgumentValues();
            var positional = cmd.Arguments.Where(a => !(a is SwitchArgument)).ToList();
            var switches = cmd.Arguments.OfType<SwitchArgument>().ToList();
            int filled = 0;
            while (!EndOfLine())
            {
                // The start is remembered so that a token no argument takes can be put back for
                // the handler.
                int start = m_position;
                string token = GetToken();
                // Only a two-character token made of a dash and a declared switch letter is a
                // switch; "-q" when no such switch is declared, or "-file", counts as a positional
                // value.
                var switchArg = token.Length == 2 && token[0] == '-' ? switches.FirstOrDefault(s => s.SwitchChar == token[1]) : null;
                if (switchArg is SwitchValueArgument)
                {
                    if (EndOfLine())
                    {
                        Writer.WriteLine("Switch {0} of {1} needs a value.", token, cmd.Name);
                        return;
                    }
                    values.Set(switchArg.Name, GetToken());
                }
                else if (switchArg != null)
                {
                    values.Set(switchArg.Name, "true");
                }
                else if (filled < positional.Count)
                {
                    // For <name> [count] with -f, "dev -f out.csv 3 extra" sets name=dev,
                    // file=out.csv and count=3, and stops at extra.
                    values.Set(positional[filled++].Name, token);
                }
                else
                {
                    // Left for the handler to read.
                    m_position = start;
                    break;
                }
            }

            // Only the first unfilled mandatory argument is reported, and the command is then not
            // invoked; optional arguments may stay unset.
            var missing = positional.Skip(filled).OfType<MandatoryArgument>().FirstOrDefault();
            if (missing != null)
            {
                Writer.WriteLine("Missing argument <{0}>: {1}", missing.Name, missing.Help);
                Writer.WriteLine("Usage: {0}", cmd.Usage);
                return;
            }

            cmd.Invoke(values);
        }

        private void ShowHelp()
        {
            CmdLevel level = m_currentLevel;
            Cmd cmd = null;
            // Follows the tokens after HELP down through the levels: "help net show" ends on
            // show's details and "help net" on the net listing. An unknown token leaves cmd null
            // and lists the level reached.
            while (!EndOfLine())
            {
                cmd = level.Find(GetToken());
                if (cmd is CmdLevel subLevel)
                    level = subLevel;
                else
                    break;
            }

            if (cmd != null && !(cmd is CmdLevel))
            {
                Writer.WriteLine("{0} - {1}", cmd.Usage, cmd.Help);
                foreach (var argument in cmd.Arguments)
                    Writer.WriteLine("    {0,-24} {1}", argument.Usage, argument.Help);
                return;
            }

            var commands = level.Commands;
            // The column is one wider than the longest name to leave room for the slash after a
            // level: names NET and SHow give width 5, and no commands give 0.
            int width = commands.Select(c => c.Name.Length + 1).DefaultIfEmpty(0).Max();
            foreach (var entry in commands.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
                Writer.WriteLine("  {0} {1}", (entry is CmdLevel ? entry.Name + "/" : entry.Name).PadRight(width), entry.Help);
            Writer.WriteLine("  HELP [command], .. (up a level), / (top level)");
        }

        /// <summary>
        /// The next word of the line being run, or the text between double quotes; empty at the
        /// end of the line.
        /// </summary>
        public string GetToken()
        {
            SkipSpaces();
            if (m_position >= m_line.Length)
                return string.Empty;

            var token = new StringBuilder();
            // Quoted text may hold spaces, so say "hello world" yields say and then hello world. A
            // missing closing quote takes the rest of the line, and the step past it lands at or
            // beyond the end, which every reader treats as end of line.
            if (m_line[m_position] == '"')
            {
                m_position++;
                while (m_position < m_line.Length && m_line[m_position] != '"')
                    token.Append(m_line[m_position++]);
                m_position++;
            }
            else
            {
                while (m_position < m_line.Length && !char.IsWhiteSpace(m_line[m_position]))
                    token.Append(m_line[m_position++]);
            }
            return token.ToString();
        }

        /// <summary>
        /// The next word read as a boolean: t, true, y, yes, on and 1 are true.
        /// </summary>
        public bool GetBoolean()
        {
            // Any other word reads as false, including the empty token at the end of the line.
            switch (GetToken().ToLowerInvariant())
            {
                case "t": case "true": case "y": case "yes": case "on": case "1":
                    return true;
                default:
                    return false;
            }
        }

        public string RestOfLine()
        {
            SkipSpaces();
            // Takes everything left, trimmed, and moves the cursor to the end so that later reads
            // see end of line.
            string rest = m_position < m_line.Length ? m_line.Substring(m_position).Trim() : string.Empty;
            m_position = m_line.Length;
            return rest;
        }

        public bool EndOfLine()
        {
            SkipSpaces();
            return m_position >= m_line.Length;
        }

        private void SkipSpaces()
        {
            while (m_position < m_line.Length && char.IsWhiteSpace(m_line[m_position]))
                m_position++;
        }

        /// <summary>
        /// The program argument that follows the switch, or null when the switch is absent or
        /// last.
        /// </summary>
        public static string GetSwitchArgValue(string[] args, string switchName, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // The loop stops one short of the last argument, so a switch given last yields null
            // instead of reading past the array; a null array also yields null.
            for (int i = 0; args != null && i < args.Length - 1; i++)
            {
                if (string.Equals(args[i], switchName, comparison))
                    return args[i + 1];
            }
            return null;
        }
    }
}
