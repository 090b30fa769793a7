using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public partial class EnumToSwitch<TEnum>
    {
        /// <summary>
        /// A switch for one value of the enum: it lights while the function holds that value, and
        /// pressing or switching it on selects that value.
        /// </summary>
        public EnumToSwitch(FunctionId enumFunctionId, FunctionId switchFunctionId, string[] switchFunctionLegends, TEnum enumValue,
                            LedColourType? switchFunctionBaseColour = null, TEnum? switchOffValue = null, bool allowSwitchOnOff = true,
                            bool displayOnly = false)
            : this(enumFunctionId, switchFunctionId, switchFunctionLegends, MapToGeneralCaseSingleEntryList(enumValue),
                   MapToGeneralCaseSingleEntryLedArgsDictionary(enumValue), switchFunctionBaseColour, enumValue, switchOffValue,
                   allowSwitchOnOff, displayOnly)
        {
        }
    }
}
