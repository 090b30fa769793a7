/*
 * Marks a class as action-linkable with an inheritable attribute, and checks an object's runtime
 * type for that mark.
 */
using System;

namespace PRIRORA.GenericFunctionLib
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ActionLinkableAttribute : Attribute
    {
        public bool IsActionLinkable { get; }

        public ActionLinkableAttribute(bool isActionLinkable = true) : base()
        {
            IsActionLinkable = isActionLinkable;
        }

        public static bool Check(object itemToCheckForLinkable)
        {
            var attributes = itemToCheckForLinkable.GetType().GetCustomAttributes(typeof(ActionLinkableAttribute), true);
            // Because the lookup follows inheritance, a subclass of a marked class also passes; an
            // attribute built with false makes Check return false.
            return (attributes.Length == 1 && ((ActionLinkableAttribute)attributes[0]).IsActionLinkable);
        }
    }
}
