using System.Reflection;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Renaming is excluded so the property names keep their serialized form.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public class LcdDisplaySetting
    {
        public const int DefaultContrast = 128;     // 128 is the default

        public int Index { get; set; }
        public int Contrast { get; set; }

        // Obfuscation requires a parameterless constructor, but we define a simpler one for safety
        public LcdDisplaySetting()
        {
        }

        /// <summary>
        /// Contrast defaults to 128 when it is not given.
        /// </summary>
        public LcdDisplaySetting(int index, int contrast = DefaultContrast)
        {
            Index = index;
            Contrast = contrast;
        }
    }
}
