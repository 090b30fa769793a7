namespace PRIRORA.DeviceManagement.IO.Screen
{
    /// <summary>
    /// GlassTile will implement this so its automatically added to the GEvent tree along with a slider that is correct for the screen range
    /// and bound to the profile
    /// </summary>
    public interface ITileSetsScreenIntensity
    {
        /// <summary>
        /// The intensity range the screen accepts; values passed to SetScreenIntensity are expected
        /// to fall between the minimum and maximum.
        /// </summary>
        ushort MinScreenIntensity { get; }
        ushort MaxScreenIntensity { get; }
        void SetScreenIntensity(ushort intensity);
    }
}
