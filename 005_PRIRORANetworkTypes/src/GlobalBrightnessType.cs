namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The background illumination setting shared by the surfaces.
    /// </summary>
    public enum GlobalBrightnessType
    {
        Normal
    }
}
