using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A command the interpreter can run. The capitals at the start of the name are the shortest
    /// abbreviation the user may type: "SHow" answers to "sh", "sho" and "show", not to "s".
    /// </summary>
    public class Cmd
    {
        private readonly Action m_action;
        private readonly Action<UserArgumentValues> m_argsAction;

        protected Cmd(string name, string help)
        {
            Name = name;
            Help = help ?? string.Empty;
            Arguments = Array.Empty<Argument>();
        }

        public Cmd(string name, string help, Action action, params Argument[] arguments)
            : this(name, help)
        {
            m_action = action;
            Arguments = arguments ?? Array.Empty<Argument>();
        }

        public Cmd(string name, string help, Action<UserArgumentValues> action, params Argument[] arguments)
            : this(name, help)
        {
            m_argsAction = action;
            Arguments = arguments ?? Array.Empty<Argument>();
        }

        public string Name { get; }
        public string Help { get; }
        public IReadOnlyList<Argument> Arguments { get; }

        public string Usage => string.Join(" ", new[] { Name }.Concat(Arguments.Select(a => a.Usage)));

        /// <summary>
        /// True when the typed token names this command: it starts with the command's capitals
        /// and is a prefix of its whole name, ignoring case. A name with no leading capital must
        /// be typed whole.
        /// </summary>
        public bool Matches(string token)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(Name) || token.Length > Name.Length)
                return false;
            int minimum = Name.TakeWhile(c => !char.IsLower(c)).Count();
            if (minimum == 0)
                minimum = Name.Length;
            return token.Length >= minimum && Name.StartsWith(token, StringComparison.OrdinalIgnoreCase);
        }

        internal void Invoke(UserArgumentValues args)
        {
            if (m_argsAction != null)
                m_argsAction(args);
            else
                m_action?.Invoke();
        }
    }
}
