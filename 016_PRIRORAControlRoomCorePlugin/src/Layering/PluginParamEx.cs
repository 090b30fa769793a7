/*
 * Classifies plugin parameters as integer or text and provides two fixed parameter lists: the V2
 * list holds every enum value and the V1 list every value except UniqueId, both in Enum.GetValues
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public static class PluginParamEx
    {
        public const int DefaultPluginPositionVal = -1;
        /// <summary>
        /// 0x7FF has exactly 11 set bits, so this mask matches GroupIdNumberOfBits.
        /// </summary>
        public const int GroupIdMask = 0x7FF;
        public const int SessionCountMask = 0xFFF;
        public const int GroupIdNumberOfBits = 11;
        public const int RandomIdMaxVal = 0x7FFFFF;

        /// <summary>
        /// A parameter missing from this set fails IsIntegerParam, and any parameter that is
        /// neither in this set nor TrackName fails both kind checks.
        /// </summary>
        private static readonly HashSet<PluginParam> s_intParams = new() { PluginParam.TrackIndex, PluginParam.GuiPositionInfo, PluginParam.PluginIdent, PluginParam.SessionId, PluginParam.GroupSense, PluginParam.UniqueId };

        public static bool IsIntegerParam(this PluginParam param)
        {
            return s_intParams.Contains(param);
        }

        public static bool IsTextParam(this PluginParam param)
        {
            return param == PluginParam.TrackName;
        }

        public static readonly IReadOnlyList<PluginParam> AllV1Params = new List<PluginParam>(((PluginParam[])System.Enum.GetValues(typeof(PluginParam))).Except(new[] { PluginParam.UniqueId }));
        public static readonly IReadOnlyList<PluginParam> AllV2Params = new List<PluginParam>((PluginParam[])System.Enum.GetValues(typeof(PluginParam)));
    }
}
