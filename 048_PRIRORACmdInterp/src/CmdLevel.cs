using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A named group of commands and further levels. Typing a level's name enters it; typing the
    /// name followed by a command runs that command in it.
    /// </summary>
    public class CmdLevel : Cmd
    {
        private readonly List<Cmd> m_cmds = new List<Cmd>();

        /// <summary>
        /// Levels added later under the same name as this one. Their commands are found and listed
        /// through this level, so code that still holds either level keeps adding to what the
        /// user sees.
        /// </summary>
        private readonly List<CmdLevel> m_sameNameLevels = new List<CmdLevel>();

        public CmdLevel(string name, string help) : base(name, help) { }

        public CmdLevel Parent { get; private set; }

        public string Path => Parent == null || string.IsNullOrEmpty(Parent.Name) ? Name : Parent.Path + "/" + Name;

        /// <summary>
        /// Adds a command or level. A command with the name of one already here replaces it; a
        /// level with the name of one already here joins it. Answers this level, so additions chain.
        /// </summary>
        public CmdLevel AddCmd(Cmd cmd)
        {
            lock (m_cmds)
            {
                var existing = m_cmds.FirstOrDefault(c => string.Equals(c.Name, cmd.Name, StringComparison.OrdinalIgnoreCase));
                if (existing is CmdLevel existingLevel && cmd is CmdLevel level && existingLevel != level)
                {
                    existingLevel.m_sameNameLevels.Add(level);
                    level.Parent = this;
                    return this;
                }
                if (existing != null)
                    m_cmds.Remove(existing);
                if (cmd is CmdLevel added)
                    added.Parent = this;
                m_cmds.Add(cmd);
            }
            return this;
        }

        public void RemoveCmd(Cmd cmd)
        {
            lock (m_cmds)
            {
                m_cmds.Remove(cmd);
                foreach (var level in m_sameNameLevels)
                    level.RemoveCmd(cmd);
            }
        }

        public CmdLevel FindOrAddLevel(string name, string help = "")
        {
            lock (m_cmds)
            {
                var level = Commands.OfType<CmdLevel>().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                if (level == null)
                {
                    level = new CmdLevel(name, help);
                    AddCmd(level);
                }
                return level;
            }
        }

        /// <summary>
        /// Every command and level here, with those of the levels joined to this one.
        /// </summary>
        public IReadOnlyList<Cmd> Commands
        {
            get
            {
                lock (m_cmds)
                {
                    return m_cmds.Concat(m_sameNameLevels.SelectMany(l => l.Commands)).ToList();
                }
            }
        }

        /// <summary>
        /// The command the token names: one whose whole name it is, else the first it abbreviates.
        /// </summary>
        public Cmd Find(string token)
        {
            var commands = Commands;
            return commands.FirstOrDefault(c => string.Equals(c.Name, token, StringComparison.OrdinalIgnoreCase))
                ?? commands.FirstOrDefault(c => c.Matches(token));
        }
    }
}
