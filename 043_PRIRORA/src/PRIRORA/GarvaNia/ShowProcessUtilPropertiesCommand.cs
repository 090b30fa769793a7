/*
 * A command that shows the public static properties of ProcessUtil under the name ProcessUtil.
 */
using PRIRORA.Diagnostics.Reflection;
using PRIRORA.UtilsLib;

namespace PRIRORA.GarvaNia;

internal sealed class ShowProcessUtilPropertiesCommand : ShowPublicStaticPropertiesCommand
{
    public ShowProcessUtilPropertiesCommand()
        : base("ProcessUtil", typeof(ProcessUtil))
    { }
}
