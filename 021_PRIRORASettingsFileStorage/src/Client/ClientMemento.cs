/*
 * Defines the serialized data units: an abstract memento carrying a category name, and a list
 * wrapper holding mementos with software and file version fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace PRIRORA.SettingsFileStorage.Client
{
    [Obfuscation(Exclude = true)]
    [DataContract]
    public abstract class ClientMemento
    {
        [DataMember]
        public string CategoryName { get; set; }

        public override string ToString()
        {
            return $"{GetType()}.{CategoryName}";
        }
    }

    [Serializable]
    [System.Xml.Serialization.XmlRoot("ClientMementoList")]
    public class ClientMementoList
    {
        public ClientMementoList()
        {
            Mementos = new List<ClientMemento>();
        }

        public string SoftwareVersion { get; set; }
        public int FileVersion { get; set; }

        /// <summary>
        /// The property is getter-only but the list is created in the constructor, so callers add
        /// entries to that one list rather than replacing it.
        /// </summary>
        public List<ClientMemento> Mementos { get; }
    }
}
