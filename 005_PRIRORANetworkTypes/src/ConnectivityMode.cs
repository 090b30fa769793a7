namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Selects a surface's connectivity mode, 0 to 2.
    /// </summary>
    public enum ConnectivityMode
    {
        MainSurface = 0,
        RemoteSurface = 1,
        Internal = 2
    }
}
