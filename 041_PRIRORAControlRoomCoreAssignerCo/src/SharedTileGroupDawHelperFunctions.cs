/*
 * Holds a flag that CreateHuiSharedFunctions sets, after which it writes that flag's value to the
 * console.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class SharedTileGroupDawHelperFunctions : Singleton<SharedTileGroupDawHelperFunctions>
    {
        bool m_huiSharedFunctionsCreated = false;
        public void CreateHuiSharedFunctions()
        {
            m_huiSharedFunctionsCreated = true;
            Console.WriteLine("TODO " + m_huiSharedFunctionsCreated.ToString());
        }
    }
}
