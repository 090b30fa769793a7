namespace PRIRORA.ControlRoomCore;

using System.Diagnostics.CodeAnalysis;
using GarvaNia;

/// <summary>
/// Entry point class; the single application instance is created once as a static field, so its
/// construction runs before Main starts.
/// </summary>
static class AppMain
{
    /// <summary>
    /// This is a singleton control room application.
    /// </summary>
    private static readonly PriroraControlRoomApp s_controlRoomApp = new();

    /// <summary>
    /// Standard Console Main application object.  We type-cast into <code>ConsoleApp</code> to avoid leaking any
    /// more specific types into our namespace. Specifically, we don't want to get confused about
    /// AssignerLib.ConsoleApp and GarvaNia.ConsoleApp, and these never need to be exposed outside of this
    /// file.  For symmetry, we wrap the cast value here,
    /// </summary>
    /// <specification>System Integration</specification>
    [SuppressMessage("ReSharper", "SpecifyACultureInStringConversionExplicitly")]
    private static void Main()
    {
        ((LogitonixConsoleApp)s_controlRoomApp).Main();
    }
}
