/*
 * Replaces the stored values of chosen functions with fixed values whenever a memento in a given
 * version range is migrated, while keeping each function's identity. The constructor maps each
 * FunctionId's signature to that same id for the base scheme and pairs each id with the value at
 * the same array position. UpgradeValue then looks up the replacement by the id it receives.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Settings
{
    public class ChangeValueEventArgsMigrationScheme<TValueEventArgs> : MigrationScheme
    {
        public override string Name { get; }

        /// <summary>
        /// Keyed by the FunctionId itself rather than by a signature string.
        /// </summary>
        private readonly Dictionary<FunctionId, TValueEventArgs> m_signatureStringToValueEventArgsDictionary = new Dictionary<FunctionId, TValueEventArgs>();

        public ChangeValueEventArgsMigrationScheme(int lowestMementoVersion, int highestMementoVersion, string migrationName, FunctionId[] functionIds, TValueEventArgs[] valueEventArgs)
            : base(CreateMigrationSchemeDictionary(functionIds))
        {
            LowestMementoVersion = lowestMementoVersion;
            HighestMementoVersion = highestMementoVersion;
            Name = migrationName;

            // valueEventArgs needs at least as many elements as functionIds, or indexing throws
            // IndexOutOfRangeException; any extra elements are ignored, and a repeated id makes
            // Add throw.
            for (int i = 0; i < functionIds.Length; i++)
            {
                m_signatureStringToValueEventArgsDictionary.Add(functionIds[i], valueEventArgs[i]);
            }
        }

        private static Dictionary<string, FunctionId> CreateMigrationSchemeDictionary(FunctionId[] functionIds)
        {
            var migrationDictionary = new Dictionary<string, FunctionId>();

            foreach(FunctionId functionId in functionIds)
            {
                // An identity mapping, so the migration changes no names.
                migrationDictionary.Add(functionId.SignatureString(), functionId);
            }

            return migrationDictionary;
        }

        public override bool UpgradeValue(ValueEventArgs oldValue, FunctionId newFuncId, out ValueEventArgs newValue)
        {
            // Because the mapping is identity, newFuncId is one of the ids given to the
            // constructor.
            if(m_signatureStringToValueEventArgsDictionary.TryGetValue(newFuncId, out TValueEventArgs key))
            {
                if (key is ValueEventArgs valueEventArgs)
                {
                    newValue = valueEventArgs;
                    return true;
                }
            }

            s_trace.TraceEvent(TraceEventType.Error, "newValue is not a ValueEventArgs in ChangeValueEventArgsMigrationScheme, restoring old value.");
            newValue = oldValue;
            // When no replacement is found, or it isn't a ValueEventArgs, an error is traced, the
            // old value is kept and true is still returned.
            return true;
        }
    }
}
