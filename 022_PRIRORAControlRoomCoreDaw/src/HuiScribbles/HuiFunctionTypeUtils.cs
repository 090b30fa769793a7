/*
 * Fixed groupings of HuiFunctionType values: the five send functions, and those five plus Monitor,
 * AutoMode and Groups for label redirection. It also provides an extension that tests a set for
 * any send function.
 */
using System.Collections.Generic;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public static class HuiFunctionTypeUtils
    //=======================================
    {
        private static readonly IReadOnlyList<HuiFunctionType> s_sendFunctionTypes = new[] {      
            HuiFunctionType.SendA,
            HuiFunctionType.SendB,
            HuiFunctionType.SendC,
            HuiFunctionType.SendD,
            HuiFunctionType.SendE
        };
        public static IReadOnlyList<HuiFunctionType> SendFunctions { get { return s_sendFunctionTypes; } }

        private static readonly IReadOnlyList<HuiFunctionType> s_labelRedirectFunctionTypes = new[] {      
            HuiFunctionType.SendA,
            HuiFunctionType.SendB,
            HuiFunctionType.SendC,
            HuiFunctionType.SendD,
            HuiFunctionType.SendE,
            HuiFunctionType.Monitor,
            HuiFunctionType.AutoMode,
            HuiFunctionType.Groups
        };
        public static IReadOnlyList<HuiFunctionType> LabelRedirectFunctions { get { return s_labelRedirectFunctionTypes; } }

        /// <summary>
        /// True when the set holds at least one of SendA to SendE and false for an empty set; a
        /// null set throws because Overlaps is called on it.
        /// </summary>
        public static bool FunctionSetContainsSendFunction(this HashSet<HuiFunctionType> funcSet)
        {
            return funcSet.Overlaps(SendFunctions);
        }
    }
}
