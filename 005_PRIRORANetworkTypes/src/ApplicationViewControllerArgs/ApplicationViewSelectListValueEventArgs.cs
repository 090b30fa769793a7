/*
 * Collects application selection entries into one message, using the same replace-by-name rule as
 * the display list.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class ApplicationViewSelectListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public List<ApplicationViewSelectValueEventArgs> ApplicationViewSelectList { get; set; }

        public ApplicationViewSelectListValueEventArgs()
        {
            ApplicationViewSelectList = new List<ApplicationViewSelectValueEventArgs>(Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
        }

        /// <summary>
        /// Removes only the first entry whose ApplicationName matches, then appends the new entry
        /// to the end.
        /// </summary>
        public void AddToSelectList(ApplicationViewSelectValueEventArgs displayValue)
        {
            // Need to ensure that updates are replaced.
            for (int i = 0; i < ApplicationViewSelectList.Count; i++)
            {
                if (displayValue.ApplicationName == ApplicationViewSelectList[i].ApplicationName)
                {
                    ApplicationViewSelectList.RemoveAt(i);
                    break;
                }
            }

            ApplicationViewSelectList.Add(displayValue);
        }
    }
}
