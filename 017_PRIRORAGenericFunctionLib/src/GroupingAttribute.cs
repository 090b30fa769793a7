using System;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Attribute to be added to generic function to get the grouping
    ///  to which it belongs if the function in question is not present in the generic function group
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class GroupingAttribute : Attribute
    {
        public string Grouping { get; }

        public GroupingAttribute(string grouping) { Grouping = grouping; }

        public static string Check(object itemToCheckForAttribution, string defaultGrouping)
        {
            object[] attributes = itemToCheckForAttribution.GetType().GetCustomAttributes(typeof(GroupingAttribute), true);
            // Exactly one attribute is needed; with none, the default grouping is used. Inherited
            // attributes count.
            return attributes.Length == 1 ? ((GroupingAttribute)attributes[0]).Grouping : defaultGrouping;
        }
    }
}
