namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Marks a client as NotReady, which is 0 and the default, or Ready.
    /// </summary>
    public enum ClientState
    {
        NotReady,
        Ready
    }
}
