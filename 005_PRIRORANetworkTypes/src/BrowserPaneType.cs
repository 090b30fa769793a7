namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Identifies the browser's left and right panes; LeftPane is 0, the default.
    /// </summary>
    public enum BrowserPaneType
    {
        LeftPane,
        RightPane
    }
}
