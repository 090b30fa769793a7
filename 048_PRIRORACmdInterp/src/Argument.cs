namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// One declared argument of a command. Positional arguments (mandatory and optional) are
    /// filled from the typed tokens in the order they are declared; switch arguments are found by
    /// their "-x" token wherever they stand on the line.
    /// </summary>
    public abstract class Argument
    {
        protected Argument(string name, string help)
        {
            Name = name;
            Help = help;
        }

        public string Name { get; }
        public string Help { get; }

        /// <summary>
        /// How the argument appears in a command's usage line.
        /// </summary>
        public abstract string Usage { get; }
    }

    /// <summary>
    /// A positional argument the command cannot run without.
    /// </summary>
    public class MandatoryArgument : Argument
    {
        public MandatoryArgument(string name, string help) : base(name, help) { }

        public override string Usage => "<" + Name + ">";
    }

    /// <summary>
    /// A positional argument that may be left off the end of the line.
    /// </summary>
    public class OptionalArgument : Argument
    {
        public OptionalArgument(string name, string help) : base(name, help) { }

        public override string Usage => "[" + Name + "]";
    }

    /// <summary>
    /// A flag: "-x" on the line makes the argument present.
    /// </summary>
    public class SwitchArgument : Argument
    {
        public SwitchArgument(char switchChar, string name, string help) : base(name, help)
        {
            SwitchChar = switchChar;
        }

        public char SwitchChar { get; }

        public override string Usage => "[-" + SwitchChar + "]";
    }

    /// <summary>
    /// A switch followed by its value: "-x value".
    /// </summary>
    public class SwitchValueArgument : SwitchArgument
    {
        public SwitchValueArgument(char switchChar, string name, string help) : base(switchChar, name, help) { }

        public override string Usage => "[-" + SwitchChar + " " + Name + "]";
    }
}
