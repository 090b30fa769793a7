using System;
using System.Linq;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Class attribute used to define a preferred <see cref="GenericStorage"/>.
    /// 
    /// Produce attribute as in example:
    /// <example>
    ///     [StorageAttribute("MyCustomStorage")]
    ///     public class MyCustomClass
    ///     {...}
    /// </example>
    /// 
    /// 
    /// Use attribute in code as in example:
    /// <example>
    /// foreach (Type t in m_configName2Type.Values)
    ///     {
    ///         if (itemToCheckForAttribution.GetType().IsAssignableFrom(t))
    ///         {
    ///             var attrib = t.CustomAttributes.Where(a => a.AttributeType == typeof(StorageAttribute)).FirstOrDefault();
    ///             if (attrib != null)
    ///             {
    ///                 foreach (CustomAttributeNamedArgument arg in attrib.NamedArguments)
    ///                 {
    ///                     if (arg.MemberInfo.Name == "Storage")
    ///                         return arg.TypedValue.Value.ToString();
    ///                 }
    ///             }
    ///         }
    ///     }
    /// </example>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class,AllowMultiple = false)]
    public sealed class StorageAttribute : Attribute
    {
        public string Storage { get; }

        public StorageAttribute(string storage)
        {
            Storage = storage;
        }


        /// <summary>
        /// An object may have attribute of type <see cref="StorageAttribute"/> indicating which storage to use.
        /// Return the result of checking the objects attributes, if any, or return the passed in default storage.
        /// </summary>
        /// <param name="itemToCheckForAttribution">Function to check for %SSL.GenericFunctionLib.StorageAttribute</param>
        /// <param name="defaultStorage">If nothing attribute found then this will be returned</param>
        /// <returns>Value of %SSL.GenericFunctionLib.StorageAttribute attribute, or passed in default</returns>
        public static string Check(object itemToCheckForAttribution, string defaultStorage)
        {
            // Inherited attributes count, so a subclass of an attributed class gets the same
            // storage.
            var storageAttributes = itemToCheckForAttribution.GetType().GetCustomAttributes(typeof(StorageAttribute), true);
            // AllowMultiple is false, so Length is 0 or 1; anything but one attribute falls back
            // to the default.
            return storageAttributes.Length != 1 ? defaultStorage : ((StorageAttribute) storageAttributes[0]).Storage;
        }
    }
}
