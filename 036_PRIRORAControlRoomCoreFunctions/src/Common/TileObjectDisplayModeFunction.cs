/*
 * An enum setting for how tile objects are displayed, kept in console storage rather than a file
 * and optionally limited to validEntries.
 */
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class TileObjectDisplayModeFunction: EnumGenericFunction<TileObjectDisplayMode>
    {        
        public TileObjectDisplayModeFunction(string name, AssignerRegularity regularity, int regular, int index,
            string[] legends, EnumValueEventArgs<TileObjectDisplayMode> initValue,
            IReadOnlyList<TileObjectDisplayMode> validEntries = null):base(initValue, validEntries)
        {
            SetFunctions(new EnumGenericAssignerFunction<TileObjectDisplayMode>(new FunctionId(name, regularity, regular, index), legends, 
                this, DisplayAs.DecodedStringFromCondition), new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
            
        }
        /// <summary>
        /// Left empty, so a change of value triggers no hardware update from this class.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
