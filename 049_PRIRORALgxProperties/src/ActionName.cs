namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// Names of view model actions the GUI invokes by path, each the same as the action's own
    /// name.
    /// </summary>
    public static class ActionName
    {
        public const string DragAndDropSlot = nameof(DragAndDropSlot);
    }
}
