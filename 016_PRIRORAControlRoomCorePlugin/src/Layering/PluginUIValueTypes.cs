/*
 * Holds constants and parameter lists for plugin integer parameters, plus two update-data records.
 * The records carry a new int or string parameter value for a plugin identified by its regular and
 * regularity.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public static class IntParamEx
    {
        /// <summary>
        /// 0x7FF is the low 11 bits (2047), matching GroupIdNumberOfBits; SessionCountMask 0xFFF
        /// covers 12 bits (4095).
        /// </summary>
        public const int GroupIdMask = 0x7FF;
        public const int SessionCountMask = 0xFFF;
        public const int GroupIdNumberOfBits = 11;
        /// <summary>
        /// Equals 2^23 − 1; it caps both generated session ids and plugin unique ids.
        /// </summary>
        public const int RandomIdMaxVal = 8388607;
        /// <summary>
        /// The V1 list is every IntParam except UniqueId, and the V2 list is all of them, both in
        /// the order Enum.GetValues returns.
        /// </summary>
        public static readonly IReadOnlyList<IntParam> AllV1IntParams = new List<IntParam>(System.Enum.GetValues(typeof(IntParam)).Cast<IntParam>().Except(new[] { IntParam.UniqueId }));
        public static readonly IReadOnlyList<IntParam> AllV2IntParams = new List<IntParam>(System.Enum.GetValues(typeof(IntParam)).Cast<IntParam>());
    }

    public class PluginIntData : PluginUpdateData
    {
        public PluginIntData(RegularAndRegularity pluginRegularAndRegularity, IntParam param, int value)
            : base(pluginRegularAndRegularity)
        {
            Param = param;
            Value = value;
        }

        public IntParam Param { get; }
        public int Value { get; }
        public override string ToString()
        {
            return $"PluginIntData {base.ToString()} {Param} {Value}";
        }
    }

    public class PluginStringData : PluginUpdateData
    {
        public PluginStringData(RegularAndRegularity pluginRegularAndRegularity, StringParam param, string value)
            : base(pluginRegularAndRegularity)
        {
            Param = param;
            Value = value;
        }

        public StringParam Param { get; }
        public string Value { get; }
        public override string ToString()
        {
            return $"PluginStringData {base.ToString()} {Param} '{Value}'";
        }
    }
}
