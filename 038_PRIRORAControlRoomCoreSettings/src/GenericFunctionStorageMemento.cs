/*
 * Serializable snapshot of one storage category: a map from function signature strings to their
 * stored values, with the category's text name kept in the base memento's CategoryName.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;
using PRIRORA.SettingsFileStorage.Client;

namespace PRIRORA.ControlRoomCore.Settings
{
    [DataContract]
    [Obfuscation(Exclude=true)]
    public class GenericFunctionStorageMemento : ClientMemento
    {
        public GenericFunctionStorageMemento(FileStorageCategory category, Dictionary<string, ValueEventArgs> sigVals)
        {
            FunctionSignaturesAndValues = sigVals;
            CategoryName = category.ToString();
        }

        /// <summary>
        /// The constructor is the only code that sets this; as a data member it is also filled in
        /// when a memento is deserialized.
        /// </summary>
        [DataMember]
        public Dictionary<string, ValueEventArgs> FunctionSignaturesAndValues { get; private set; }
    }
}
