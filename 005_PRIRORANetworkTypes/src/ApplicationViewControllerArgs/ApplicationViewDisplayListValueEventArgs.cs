/*
 * Collects application display entries into one message, keeping at most one entry per application
 * name as long as entries are added only through AddToDisplayList.
 */
namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public class ApplicationViewDisplayListValueEventArgs : ValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        public List<ApplicationViewDisplayValueEventArgs> ApplicationViewDisplayList { get; private set; }

        #region public constructor

        public ApplicationViewDisplayListValueEventArgs()
        {
            // The capacity is the number of ScreenViewMenuRootItem values, one slot per possible
            // name, but Count still starts at zero.
            ApplicationViewDisplayList = new List<ApplicationViewDisplayValueEventArgs>(Enum.GetValues(typeof(ScreenViewMenuRootItem)).Length);
        }

        #endregion

        /// <summary>
        /// Replaces rather than duplicates: with [A, B], adding a new A removes the old A and
        /// appends the new one, giving [B, A], so an updated entry moves to the end.
        /// </summary>
        public void AddToDisplayList(ApplicationViewDisplayValueEventArgs displayValue)
        {
            // Need to ensure that updates are replaced.
            for (int i = 0; i < ApplicationViewDisplayList.Count; i++)
            {
                if (displayValue.ApplicationName == ApplicationViewDisplayList[i].ApplicationName)
                {
                    ApplicationViewDisplayList.RemoveAt(i);
                    break;
                }
            }

            ApplicationViewDisplayList.Add(displayValue);
        }
    }
}
