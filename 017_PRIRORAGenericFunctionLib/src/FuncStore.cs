namespace PRIRORA.GenericFunctionLib
{
    using PRIRORA.NetworkTypes;
    using System.Runtime.Serialization;

    /// <summary>
    /// Helper to save function values for the memento showfile data
    /// </summary>
    [DataContract]
    internal class FuncStore
    {
        /// <summary>
        /// NameKey holds the function's signature string and is the lookup key in both the file and
        /// the memento.
        /// </summary>
        [DataMember]
        public string NameKey { get; set; }
        [DataMember]
        public ValueEventArgs FuncVal { get; set; }
    }
}
