using System;
using System.Text.RegularExpressions;

namespace PRIRORA.NetworkTypes
{
    public static class ComponentTypeEx
    {
        /// <summary>
        /// Translates a ComponentType enum to a short name eg. HalCore => HLC, SurfaceToServerAdapter => STSA
        /// </summary>
        /// <returns>The component type short name.</returns>
        /// <param name="location">Location.</param>
        public static string ShortEnumName(this ComponentType location)
        {
            // Removes every lowercase ASCII letter, so digits and uppercase stay: HalCore gives
            // "HC" unless other capitals are present.
            return Regex.Replace(location.ToString(), "[a-z]", string.Empty);
        }
    }
}
