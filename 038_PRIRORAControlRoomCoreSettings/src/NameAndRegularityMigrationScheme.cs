/*
 * Generic migration scheme that renames a function and moves it to a new regularity while keeping
 * each regular number. It covers every regular from the old regularity's minimum up to maxRegular.
 * Values pass through UpgradeValue unchanged and always count as upgraded. Its version bounds are
 * set to 0 and 2.
 */
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class NameAndRegularityMigrationScheme : MigrationScheme
    {
        public NameAndRegularityMigrationScheme(string oldFuncName, string newFuncName, AssignerRegularity oldRegularity, AssignerRegularity newRegularity, int maxRegular)
            : base(CreateMigrationSchemeDictionary(oldFuncName, newFuncName, oldRegularity, newRegularity, maxRegular))
        {
            LowestMementoVersion = 0;
            HighestMementoVersion = 2;
        }

        private static Dictionary<string, FunctionId> CreateMigrationSchemeDictionary(string oldFuncName, string newFuncName, AssignerRegularity oldRegularity, AssignerRegularity newRegularity, int maxRegular)
        {
            var migrationScheme = new Dictionary<string, FunctionId>();
            // If maxRegular is below the old regularity's minimum, the map is empty. A minimum of
            // 1 with maxRegular 3 gives three entries, for regulars 1, 2 and 3.
            for (var oldRegular = AssignerRegularityHelper.Min(oldRegularity); oldRegular <= maxRegular; ++oldRegular)
            {
                var oldFunctionId = new FunctionId(oldFuncName, oldRegularity, oldRegular);
                var newFunctionId = new FunctionId(newFuncName, newRegularity, oldRegular);
                migrationScheme.Add(oldFunctionId.SignatureString(), newFunctionId);
            }
            return migrationScheme;
        }

        public override string Name => "NameAndRegularityMigrationScheme";

        public override bool UpgradeValue(ValueEventArgs oldValue, FunctionId newFuncId, out ValueEventArgs newValue)
        {
            newValue = oldValue;
            return true;
        }
    }
}
