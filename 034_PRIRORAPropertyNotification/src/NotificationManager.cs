using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

using PRIRORA.CmdInterp;
using PRIRORA.LgxProperties;
using PRIRORA.DrameTia;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;

namespace PRIRORA.PropertyNotification
{
    /// <summary>
    /// Main hub for notification of property changes
    /// </summary>
    public sealed class NotificationManager : Singleton<NotificationManager>
    {
        #region Private classes

        #region Class ReferenceCountedRemoteConnectionListing

        /// <summary>
        /// Counts how many times one remote connection has registered against a single property, so
        /// one connection is listed once however often it subscribes. A new listing starts at one
        /// because it is only created on a first registration.
        /// </summary>
        private class ReferenceCountedRemoteConnectionListing
        {
            public ReferenceCountedRemoteConnectionListing(RemoteConnection remoteConn)
            {
                RemoteConn = remoteConn;
                m_count = 1;
            }

            public RemoteConnection RemoteConn { get; }

            public void IncrementListenerCount()
            {
                ++m_count;
            }

            public void DecrementListenerCount()
            {
                --m_count;
            }

            /// <summary>
            /// The listing is removed once this turns false; a count of zero means every
            /// registration from that connection has been undone.
            /// </summary>
            public bool HasReferences()
            {
                return m_count > 0;
            }

            private int m_count;
        }

        #endregion

        #region Class PropertyRegistration

        /// <summary>
        /// Pairs a registered property with its listeners, keyed by the connection's
        /// InstanceIdentifier so that repeated registrations from one connection share a single
        /// entry.
        /// </summary>
        private class PropertyRegistration
        {
            public PropertyRegistration(BaseLgxProperty lgxProperty)
            {
                LgxProperty = lgxProperty;
                Listeners = new Dictionary<int, ReferenceCountedRemoteConnectionListing>();
            }

            public BaseLgxProperty LgxProperty { get; }

            public Dictionary<int, ReferenceCountedRemoteConnectionListing> Listeners { get; }
        }

        #endregion

        #region Class MethodRegistration

        private class MethodRegistration
        {
            public MethodRegistration(Action theAction)
            {
                TheAction = theAction;
            }
            public Action TheAction { get; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Every property change raised through BaseLgxProperty.ChangeNotified is routed here,
        /// including changes to properties that were never registered; NotifyListeners ignores
        /// those.
        /// </summary>
        public NotificationManager()
        {
            InitCommands();
            BaseLgxProperty.ChangeNotified += LgxPropertyChangeNotified;
        }

        private void LgxPropertyChangeNotified(object sender, EventArgs e)
        {
            // 'e' not used but could be - originally added for compatibility with EventHandlers
            NotifyListeners((BaseLgxProperty)sender);
        }

        private void InitCommands()
        {
            CmdLevel notificationManagerLevel = Interp.Instance.FindOrAddLevel("NotificationManager", "Access to Notification Manager commands.");
            notificationManagerLevel.AddCmd(new Cmd("ListAllProperties", "[Options] Lists all the properties that have been registered as 'connectable', alongside the unique identifiers of listeners registered against them", ListRegistrablePropertiesCmd,
                new SwitchValueArgument('n', "partName", "Part of name to match"),
                new SwitchArgument('u', "inUse", "Just show in use properties")));
            notificationManagerLevel.AddCmd(new Cmd("ListUnusedProperties", "Lists the properties that have no registrations against them", ListUnusedRegistrablePropertiesCmd));
            notificationManagerLevel.AddCmd(new Cmd("ListMethods", "[Options] List all the available methods which a remote can call", ListMethodsCmd,
                new OptionalArgument("partName", "Part of the name to match")));
        }


        /// <summary>
        /// Sets the version of the incoming ViewModel text or binary. Note that the NotificationManager will
        /// need to make assumptions about what paths to find these values at, given the version.
        /// </summary>
        /// <param name="viewModelVersion">The revision number recognised by the client</param>
        public void SetViewModelVersion(int viewModelVersion)
        {
            m_viewModelVersion = viewModelVersion;
        }

        /// <summary>
        /// Registers the given property at the specified path
        /// </summary>
        /// <param name="lgxProperty">The property to register</param>
        /// <param name="path">The path associated with this property - required to create the hash 
        /// in a generic way. The string used to create the path should be exactly what used
        /// when generating the ViewModel cs (must be lowercase).
        /// </param>
        public void RegisterProperty(BaseLgxProperty lgxProperty, VmPath path)
        {
            // The property's Id is overwritten with the path hash before the duplicate check, so
            // on a collision the rejected property still carries the Id of the one already
            // registered.
            lock (m_propertyRegistrationLock)
            {
                lgxProperty.Id = path.GetHash();

                // A duplicate hash is logged and dropped rather than replacing the entry, so the
                // first property registered at a hash keeps its listeners.
                if (!m_availableProperties.ContainsKey(lgxProperty.Id))
                {
                    var reg = new PropertyRegistration(lgxProperty);
                    m_availableProperties.Add(lgxProperty.Id, reg);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                         "Attempt to add duplicate property hash - possible hash collision for hashcode '{0}' - generated from string '{1}'",
                                         lgxProperty.Id, path);
                }
            }
        }

        /// <summary>
        /// Unregisters a notification from the NotificationManager
        /// </summary>
        public void UnregisterProperty(long hashId)
        {
            lock (m_propertyRegistrationLock)
            {
                try
                {
                    // Dictionary.Remove returns false for a missing key rather than throwing, so
                    // unregistering an unknown hash is silently ignored.
                    m_availableProperties.Remove(hashId);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Exception whilst attempting to remove property hash '{0}' - '{1}'", hashId, e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Records that the given remote has a dependency on the property represented by the targetProperty string, against a specific ViewModelVersion.
        /// This will be mapped to a new property if the latest ViewModelVersion is different to the targetViewModelVersion passed in.
        /// </summary>
        /// <param name="server">The remote connection that has a dependency on this property.</param>
        /// <param name="targetViewModelVersion">The version of the property cs that the specified targetProperty represents.</param>
        /// <param name="targetProperty">The path that we're registering against, which we will remap to the this version's ViewModel.cs</param>
        public void RegisterDependency(RemoteConnection server, ushort targetViewModelVersion, VmPath targetProperty)
        {

            long hashId;
            // The version check and the lookup share one lock so that a concurrent register or
            // unregister cannot interleave between the remap and the listener update.
            lock (m_propertyRegistrationLock)
            {

                // Determine whether we can just use the property straight away, or if we have to map to the current version
                if (targetViewModelVersion == m_viewModelVersion)
                {
                    hashId = HashingJuce.GetJuceHash(targetProperty.Path);
                }
                else
                {
                    // Map to this version
                    hashId = m_versionMapper.MapPathToHash(targetProperty.Path);
                }

                PropertyRegistration reg;
                if (m_availableProperties.TryGetValue(hashId, out reg))
                {
                    // Associate a new listener with this property

                    if (reg.Listeners.ContainsKey(server.InstanceIdentifier))
                    {
                        // Listener already exists so just reference count it
                        reg.Listeners[server.InstanceIdentifier].IncrementListenerCount();
                    }
                    else
                    {
                        // Create a new entry for this RemoteServerConnection ID
                        reg.Listeners.Add(server.InstanceIdentifier, new ReferenceCountedRemoteConnectionListing(server));
                    }
                    // Sends the current value straight away, so a newly subscribed connection does
                    // not wait for the next change to learn it. Repeat subscriptions trigger the
                    // send as well.
                    NotifyListeners(reg.LgxProperty);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                         "Attempt to register against a missing hashcode - String path '{0}' - generated hashcode '{1}'",
                                         targetProperty.Path, hashId);
                }
            }
        }

        /// <summary>
        /// Removes the notification for the specified remote connection against the named property
        /// </summary>
        /// <param name="server">The remote connection</param>
        /// <param name="targetViewModelVersion">The viewmodelversion to use when converting our incoming ViewModel.cs to our present version</param>
        /// <param name="hashId">The hash for the property that needs removing</param>
        public void UnregisterDependency(RemoteConnection server, ushort targetViewModelVersion, long hashId)
        {
            lock (m_propertyRegistrationLock)
            {
                long newHashId;

                // Determine whether we can just use the hash straight away, or if we have to map to the current version
                if (targetViewModelVersion == m_viewModelVersion)
                {
                    newHashId = hashId;
                }
                else
                {
                    // Map to this version
                    newHashId = m_versionMapper.OldHashToNewHash(hashId);
                }

                PropertyRegistration reg;
                if (m_availableProperties.TryGetValue(newHashId, out reg))
                {
                    // Deassociate the listener with this property

                    if (reg.Listeners.ContainsKey(server.InstanceIdentifier))
                    {
                        reg.Listeners[server.InstanceIdentifier].DecrementListenerCount();

                        if (!reg.Listeners[server.InstanceIdentifier].HasReferences())
                        {
                            // No references left - remove
                            reg.Listeners.Remove(server.InstanceIdentifier);
                        }
                    }
                }
                else
                {
                    // Removed during teardown
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                                         "Couldn't remove a listener, doesn't exist - hashcode '{0}'",
                                         newHashId);
                }
            }
        }

        /// <summary>
        /// Runs under the registration lock, so each SendNewMessage call holds the lock, and no
        /// listener can be added or removed while the list is being walked.
        /// </summary>
        public void NotifyListeners(BaseLgxProperty lgxProperty)
        {
            lock (m_propertyRegistrationLock)
            {
                if (m_availableProperties.TryGetValue(lgxProperty.Id, out var reg))
                {
                    // Notify all listed listeners
                    foreach (KeyValuePair<int, ReferenceCountedRemoteConnectionListing> listener in reg.Listeners)
                    {
                        listener.Value.RemoteConn.SendNewMessage(EMessageEventType.EMET_ValueUpdate, lgxProperty.Id, lgxProperty);
                    }
                }

            }
        }

        ///<summary>
        /// Called by the partner product code to enable it to action remote method calls
        /// </summary>
        /// <param name="method">The method that can be invoked</param>
        /// <param name="path">The path of this method to register</param>
        public void RegisterMethod(Action method, VmPath path)
        {
            // Methods use their own lock so that invoking a method never waits on property
            // registration, and the reverse.
            lock (m_methodRegistrationLock)
            {
                if (!m_availableMethods.ContainsKey(path.GetHash()))
                {
                    var reg = new MethodRegistration(method);
                    m_availableMethods.Add(path.GetHash(), reg);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Attempt to add duplicate method hash - possible hash collision for hashcode '{0}' - generated from string '{1}'", path.GetHash(), path);
                }
            }
        }

        /// <summary>
        /// Unregisters a method from the NotificationManager
        /// </summary>
        public void UnregisterMethod(long hashId)
        {
            lock (m_methodRegistrationLock)
            {
                try
                {
                    m_availableMethods.Remove(hashId);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Exception whilst attempting to remove property hash '{0}' - '{1}'", hashId, e);
                    throw;
                }
            }
        }

        /// <summary>
        /// If stored, this method will invoke a previously registered method. This can be called by:
        /// - A remote connection
        /// - The internal NotificationManager code
        /// </summary>
        /// <param name="methodPath">The name of the method to call</param>
        public void InvokeMethod(string methodPath)
        {
            // Hashes the raw string with HashingJuce. Registration instead uses VmPath.GetHash, so
            // the caller must pass the path in the same form that produced that hash.
            long hashToFind = HashingJuce.GetJuceHash(methodPath);
            lock (m_methodRegistrationLock)
            {
                if (m_availableMethods.TryGetValue(hashToFind, out MethodRegistration theMethod))
                {
                    // The action runs while the method lock is held; an action that registers,
                    // unregisters or invokes a method on another thread will block until it
                    // returns.
                    theMethod.TheAction();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Unable to invoke method {0} with hashId '{1}' - has it been registered with RegisterMethod?", methodPath, hashToFind);
                }
            }
        }

        /// <summary>
        /// The stream is deserialized straight into the registered property; unknown hashes are
        /// logged and the stream is left unread.
        /// </summary>
        public void SetPropertyValue(long hashId, MemoryStream stream)
        {
            lock (m_propertyRegistrationLock)
            {
                if (m_availableProperties.ContainsKey(hashId))
                {
                    m_availableProperties[hashId].LgxProperty.DeserializeThis(stream);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Could not set property value for hashId {0}, no entry found", hashId);
                }
            }

        }

        #region Command implementations

        /// <summary>
        /// Formats the hash with the invariant culture so the printed identifier matches the logged
        /// hashcode whatever the console's locale.
        /// </summary>
        private static string GetTraceIdentifier(KeyValuePair<long, PropertyRegistration> prop)
        {
            return prop.Key.ToString(CultureInfo.InvariantCulture);
        }

        private void ListMethodsCmd(UserArgumentValues args)
        {
            // Any partName given stops the listing entirely rather than filtering it, so only the
            // full list is ever printed.
            bool partNameWasProvidedAndWeShouldAddThisToTheApi = args.GetValueForArgument("partName", out _);

            if (partNameWasProvidedAndWeShouldAddThisToTheApi)
            {
                Console.WriteLine("Unfortunately you may specify part of the method name to match only in DEBUG builds.");
                return;
            }

            lock (m_methodRegistrationLock)
            {
                foreach (KeyValuePair<long, MethodRegistration> methodReg in m_availableMethods)
                {
                    string distributingSpace = " ";
                    Console.WriteLine($"  {methodReg.Key}{distributingSpace}calls {methodReg.Value.TheAction.Method.DeclaringType}.{methodReg.Value.TheAction.Method.Name}");
                }
            }
        }

        private void ListRegistrablePropertiesCmd(UserArgumentValues args)
        {
            bool stringPresent = args.ArgumentIsPresent("inUse");
            string distributingSpace = " ";

            bool argumentProvided = args.GetValueForArgument("partName", out _);

            if (argumentProvided)
            {
                Console.WriteLine("Unfortunately you may specify part of the property name to match only in DEBUG builds.");
                return;
            }


            Console.WriteLine("The following 'Property's" + distributingSpace + (stringPresent ? "are in use" : "exist") + ":");
            lock (m_propertyRegistrationLock)
            {
                foreach (KeyValuePair<long, PropertyRegistration> prop in m_availableProperties)
                {
                    // Without the inUse switch every property is printed; with it, only properties
                    // that have at least one listener.
                    if (!stringPresent || prop.Value.Listeners.Count > 0)
                    {
                        List<int> listeners = new List<int>(prop.Value.Listeners.Count);
                        foreach (KeyValuePair<int, ReferenceCountedRemoteConnectionListing> listener in prop.Value.Listeners)
                        {
                            listeners.Add(listener.Key);
                        }

                        Console.WriteLine(
                            "  Property [" + GetTraceIdentifier(prop) + "] - listened to by server id(s) [" +
                            listeners.AsString() + "] Value:[" + prop.Value.LgxProperty.GetDiagValueString() + "]");
                    }
                }
            }
        }


        /// <summary>
        /// Prints the properties that no connection is listening to, that is, those with an empty
        /// listener table.
        /// </summary>
        private void ListUnusedRegistrablePropertiesCmd()
        {
            Console.WriteLine("The following 'Property's are not referenced:");
            lock (m_propertyRegistrationLock)
            {
                foreach (KeyValuePair<long, PropertyRegistration> prop in m_availableProperties)
                {
                    if (prop.Value.Listeners.Count == 0)
                    {
                        Console.WriteLine("  Property [" + GetTraceIdentifier(prop) + "] Value:[" + prop.Value.LgxProperty.GetDiagValueString() + "]");
                    }
                }
            }
        }

        #endregion

        #region Private data

        /// <summary>
        /// Starts at zero until SetViewModelVersion is called, so before then only clients that
        /// send version zero have their paths hashed directly.
        /// </summary>
        private int m_viewModelVersion;

        private readonly Dictionary<long, PropertyRegistration> m_availableProperties = new Dictionary<long, PropertyRegistration>();
        private readonly Dictionary<long, MethodRegistration> m_availableMethods = new Dictionary<long, MethodRegistration>();
        private readonly VersionMapper m_versionMapper = new VersionMapper();
        /// <summary>
        /// Guards m_availableProperties, every Listeners table and m_viewModelVersion reads in the
        /// registration paths.
        /// </summary>
        private readonly object m_propertyRegistrationLock = new object();
        private readonly object m_methodRegistrationLock = new object();
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NotificationManager");
        #endregion Private data
    }
}
