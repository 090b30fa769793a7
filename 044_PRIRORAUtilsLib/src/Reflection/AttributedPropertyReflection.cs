/*
 * Caches the property list of each type and the attribute arrays of each property per attribute
 * type, with each dictionary behind its own reader-writer lock. It then uses one static cache to
 * pair a property's first attribute of a requested type with that property's value on a given
 * object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace PRIRORA.UtilsLib.Reflection
{
    public class AttributedPropertyCache : IDisposable
    {
        public IEnumerable<PropertyInfo> GetPropertyInfo(Type type)
        {
            // Only upgradeable reads are taken, and the lock admits one upgradeable holder at a
            // time, so lookups on this cache run one after another; upgrading lets a miss write
            // without releasing the lock and checking again.
            this.m_typePropertyInfoCacheLock.EnterUpgradeableReadLock();
            try
            {
                if (!this.m_typePropertyInfoCache.TryGetValue(type, out var propertyInfo))
                {
                    this.m_typePropertyInfoCacheLock.EnterWriteLock();
                    try
                    {
                        // GetProperties with no flags returns public properties only, and later
                        // calls get this same cached array rather than a copy.
                        this.m_typePropertyInfoCache[type] = propertyInfo = type.GetProperties();
                    }
                    finally
                    {
                        this.m_typePropertyInfoCacheLock.ExitWriteLock();
                    }
                }

                return propertyInfo;
            }
            finally
            {
                this.m_typePropertyInfoCacheLock.ExitUpgradeableReadLock();
            }
        }

        public IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(PropertyInfo propertyInfo)
            where TAttribute : Attribute
        {
            var attributeType = typeof(TAttribute);

            this.m_propertyInfoCustomAttributesCacheLock.EnterUpgradeableReadLock();
            try
            {
                // A property seen for the first time gets an inner dictionary holding only this
                // attribute type; other attribute types are added later by the branch below.
                if (!this.m_propertyInfoCustomAttributesCache.TryGetValue(propertyInfo, out var attributes))
                {
                    this.m_propertyInfoCustomAttributesCacheLock.EnterWriteLock();
                    try
                    {
                        var customAttributes = GetCustomAttributesByReflection<TAttribute>(propertyInfo);
                        this.m_propertyInfoCustomAttributesCache[propertyInfo] = new Dictionary<Type, Array>()
                            {
                                {attributeType, customAttributes},
                            };
                        return customAttributes;
                    }
                    finally
                    {
                        this.m_propertyInfoCustomAttributesCacheLock.ExitWriteLock();
                    }
                }

                // The inner dictionary is read under the upgradeable lock, which keeps writers
                // out, and is written only after entering the write lock.
                if (!attributes.TryGetValue(attributeType, out var attributeValues))
                {
                    // Reflection runs before the write lock, so the exclusive section covers only
                    // the store.
                    attributeValues = GetCustomAttributesByReflection<TAttribute>(propertyInfo);
                    this.m_propertyInfoCustomAttributesCacheLock.EnterWriteLock();
                    try
                    {
                        attributes[attributeType] = attributeValues;
                    }
                    finally
                    {
                        this.m_propertyInfoCustomAttributesCacheLock.ExitWriteLock();
                    }
                }

                // Every stored array comes from GetCustomAttributesByReflection for the same key
                // type, so the cast yields a TAttribute array.
                return attributeValues as TAttribute[];
            }
            finally
            {
                this.m_propertyInfoCustomAttributesCacheLock.ExitUpgradeableReadLock();
            }
        }

        private static TAttribute[] GetCustomAttributesByReflection<TAttribute>(PropertyInfo propertyInfo) where TAttribute : Attribute
        {
            // Asks for attributes of TAttribute or derived types with the inherit argument false
            // and copies them into a typed array, which is empty when none apply.
            return propertyInfo.GetCustomAttributes(typeof(TAttribute), false)
                               .Cast<TAttribute>()
                               .ToArray();
        }

        /// <summary>
        /// No finalizer is declared, so the false branch is reached only through a derived class;
        /// otherwise both locks are disposed.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (!canDisposeManagedResources)
            {
                return;
            }
            this.m_typePropertyInfoCacheLock.Dispose();
            this.m_propertyInfoCustomAttributesCacheLock.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly ReaderWriterLockSlim m_typePropertyInfoCacheLock = new ReaderWriterLockSlim();
        private readonly Dictionary<Type, PropertyInfo[]> m_typePropertyInfoCache =
            new Dictionary<Type, PropertyInfo[]>();

        private readonly ReaderWriterLockSlim m_propertyInfoCustomAttributesCacheLock = new ReaderWriterLockSlim();
        private readonly Dictionary<PropertyInfo, Dictionary<Type, Array>> m_propertyInfoCustomAttributesCache =
            new Dictionary<PropertyInfo, Dictionary<Type, Array>>();
    }

    /// <summary>
    /// Immutable pair of an attribute found on a property and that property's value.
    /// </summary>
    public class AttributedValue<TAttribute, TValue>
        where TAttribute : Attribute
    {
        public AttributedValue(TAttribute attribute, TValue value)
        {
            Attribute = attribute;
            Value = value;
        }

        public TAttribute Attribute { get; }
        public TValue Value { get; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes",
        Justification="PropertyReflection inheritance")]
    public static class AttributeReflectionExtensions
    {
        public static AttributedValue<TPropertyAttribute, TValue> GetPropertyValue<TPropertyAttribute, TValue>(
            this object toInterrogate, PropertyInfo propertyInfo)
            where TPropertyAttribute : Attribute
        {
            var propertyAttribute =
                s_attributedPropertyCache.GetCustomAttributes<TPropertyAttribute>(propertyInfo).FirstOrDefault();

            // A missing attribute yields null rather than a pair, and the property is then not
            // read.
            if (propertyAttribute == null)
            {
                return null;
            }

            var o = propertyInfo.GetValue(toInterrogate, null);

            // A null or differently typed value becomes default(TValue); for TValue int and a
            // string property the pair holds 0.
            var propertyValue = o is TValue value ? value : default;

            return new AttributedValue<TPropertyAttribute, TValue>(propertyAttribute, propertyValue);
        }

        private static readonly AttributedPropertyCache s_attributedPropertyCache = new AttributedPropertyCache();
    }
}
