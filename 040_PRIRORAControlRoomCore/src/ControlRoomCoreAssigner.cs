namespace PRIRORA.ControlRoomCore;

using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using AssignerLib;
using NetworkTypes;
using StatusBarLib;
using UtilsLib;
using TalbeVik;

/// <summary>
/// A concrete implementation of the assigner library.
/// </summary>
internal class ControlRoomCoreAssigner : LocalAssigner, IReportsAssignerDictionarySizes
{
    /// <summary>
    /// Created after the base constructor has read both dictionary sizes from the ini file, so it
    /// reports the sizes the base was built with.
    /// </summary>
    private readonly AssignerDictionarySizeManager m_dictionarySizeManager;

    /// <summary>
    /// Initializes a new instance of the <see cref="ControlRoomCoreAssigner"/> class.
    /// </summary>
    public ControlRoomCoreAssigner()
        : base(
            AssignerDictionarySizeManager.FetchControlDictionarySizeFromIniFile(),
            AssignerDictionarySizeManager.FetchFunctionDictionarySizeFromIniFile())
    {
        // Passes this instance, so the size manager reads sizes through the two public getters
        // below.
        m_dictionarySizeManager = new AssignerDictionarySizeManager(this);

        // Every assigner status message is forwarded to the status bar for as long as this
        // instance lives; the handler is never removed.
        AssignerStatusEvent += HandleAssignerStatusEvent;
    }

    /// <summary>
    /// Handles the assigner status event. Posts the message in the console.
    /// </summary>
    private static void HandleAssignerStatusEvent(object sender, MsgEventArgs e) =>
        StatusBar.SendMessage(e);

    /// <summary>
    /// Kept public and unrenamed so the getter can be found by name; it forwards to the explicit
    /// IAssignerInternals implementation.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public int GetControlDictionarySize() => ((IAssignerInternals)this).GetControlDictionarySize();

    /// <summary>
    /// Same pattern as the control dictionary getter: public, unrenamed, forwarding to the explicit
    /// interface member.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public int GetFunctionDictionarySize() => ((IAssignerInternals)this).GetFunctionDictionarySize();
}
