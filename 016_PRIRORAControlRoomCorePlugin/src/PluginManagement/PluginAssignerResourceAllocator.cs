/*
 * Keeps one resource pool per RegularAndRegularity key in a process-wide singleton, binds a free
 * pool of the right regularity to each plugin connection, and routes find-or-create requests for
 * assigner functions, assigner controls and Lgx view models to the pool for a given key.
 * AllocatePluginAssignerResourcePool must run first: it creates or reuses the pool and returns the
 * key that every later call passes back in. Each routing method looks that key up through
 * FindResourcePool under a shared lock, then calls the pool outside the lock. An unknown key is
 * logged as an error and yields null, false or no action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.ControlRoomCore.Plugin.Controls;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public class PluginAssignerResourceAllocator
    {
        public const string LgxVmRootScopeName = "PluginControls";

        private readonly static SeverityTraceSource s_trace = new SeverityTraceSource( "PluginAssignerResourceAllocator", System.Diagnostics.SourceLevels.Information );
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode runs the factory at most once, on the
        /// first read of Instance, so every thread shares one allocator and one dictionary.
        /// </summary>
        private static readonly Lazy<PluginAssignerResourceAllocator> s_lazy = new Lazy<PluginAssignerResourceAllocator>( () => new PluginAssignerResourceAllocator() );
        /// <summary>
        /// Guards m_allPluginAssignerResources and the binding of a free pool to its connection;
        /// other pool members are called outside the lock.
        /// </summary>
        private readonly object m_lock = new object();
        // Singleton implementation
        public static PluginAssignerResourceAllocator Instance { get { return s_lazy.Value; } }

        /// <summary>
        /// Keyed by each pool's own RegularAndRegularityForPool. Entries are added only by
        /// AllocatePluginAssignerResourcePool and none are removed in this class, so a pool whose
        /// Connection is null stays in the map and can be picked again.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, PluginAssignerResourcePool> m_allPluginAssignerResources = new Dictionary<RegularAndRegularity, PluginAssignerResourcePool>();
        
        /// <summary>
        /// Returns the key of the pool now bound to the connection, or RegularAndRegularity.Empty
        /// when the plugin type has no regularity or the connection is null.
        /// </summary>
        public RegularAndRegularity AllocatePluginAssignerResourcePool( PluginRemoteConnection connection, PluginType pluginType )
        {
            // Validation happens before the lock is taken. A plugin type with no regularity, or a
            // null connection, is logged as an error and gets RegularAndRegularity.Empty without
            // the dictionary being touched.
            var pluginRegularity = PluginRegularityUtils.GetRegularityForPluginType( pluginType );
            if( pluginRegularity == AssignerRegularity.NotSet || connection == null )
            {
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Cannot find a resource pool for this plugin {0}, connection={1}", pluginType, connection );
                return RegularAndRegularity.Empty;
            }

            PluginAssignerResourcePool pluginAssignerResourcePool;
            lock( m_lock )
            {
                bool isNew = false;
                // A pool counts as free when its Connection is null, and it must also have the
                // requested regularity. FirstOrDefault walks Dictionary values, whose order is not
                // specified, so when several free pools match, which one is reused is not defined.
                // A new pool is made only when none match.
                pluginAssignerResourcePool = m_allPluginAssignerResources.Values.FirstOrDefault( par => par.Connection == null && par.Regularity == pluginRegularity );
                if( pluginAssignerResourcePool == null )
                {
                    isNew = true;
                    // The pool is stored under the key it reports, so the key returned at the end
                    // of this method leads FindResourcePool back to this same pool.
                    pluginAssignerResourcePool = new PluginAssignerResourcePool( pluginRegularity );
                    m_allPluginAssignerResources[pluginAssignerResourcePool.RegularAndRegularityForPool] = pluginAssignerResourcePool;
                }
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0, "AllocatePluginAssignerResourcePool found {0} pool for plugin {1} ", isNew ? "new" : "existing",
                    pluginAssignerResourcePool.RegularAndRegularityForPool );
                // Runs inside the lock, so two concurrent calls cannot both pick the same free pool
                // before either sets its connection.
                pluginAssignerResourcePool.SetPluginRemoteConnection( connection );
            }

            // The key is read after the lock is released. It comes from the pool itself, not from
            // pluginType or the connection.
            return pluginAssignerResourcePool.RegularAndRegularityForPool;
        }
        /// <summary>
        /// Looks up the pool by the instance's key and goes on only when the pool's Connection
        /// equals, by ==, the one the instance holds. A mismatch is logged and returns null. The
        /// FunctionId is built from the name, the instance's Regularity and Regular, and a last
        /// argument of 0. A null instance throws as soon as the first trace message reads its key.
        /// </summary>
        public AudioParameterAssignerFunction FindOrCreateAudioParameterAssignerFunction ( PluginAssignerFunctionType type, string functionName, PluginInstance instance, out bool newFunctionCreated )
        {
            // Set before any check so that every null return reports false. Only the pool call can
            // set it to true.
            newFunctionCreated = false;
            AudioParameterAssignerFunction audioParameterAssignerFunction = null;
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateAudioParameterAssignerFunction called with {functionName} {instance.PluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( instance.PluginRegularAndRegularity );
            if( resourcePool != null )
            {
              if( resourcePool.Connection == instance.Connection )
              {
                var functionId = new FunctionId( functionName, instance.Regularity, instance.Regular, 0 );
                audioParameterAssignerFunction = resourcePool.FindOrCreateAndRegisterAudioParameterAssignerFunction( functionId, type, out newFunctionCreated );
              }
              else
                s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, $"FindOrCreateAudioParameterAssignerFunction Mismatched connection reference for plugin {instance.PluginRegularAndRegularity}" );
            }
            return audioParameterAssignerFunction;
        }
        /// <summary>
        /// Thin pass-through: initVal goes to the pool unchanged, and a missing pool makes the ?.
        /// chain return null instead of throwing. The display variant below follows the same
        /// pattern.
        /// </summary>
        public ReadonlyIntAssignerFunction FindOrCreateReadonlyIntAssignerFunction( FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity, int initVal )
        {

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateReadonlyIntAssignerFunction called with {functionId} plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            var readonlyIntFn = resourcePool?.FindOrRegisterReadonlyIntAssignerFunction( functionId, initVal );
            return readonlyIntFn;
        }

        public DisplayIntAssignerFunction FindOrCreateDisplayIntAssignerFunction( FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity, int initVal )
        {

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateDisplayIntAssignerFunction called with {functionId} plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            var readonlyIntFn = resourcePool?.FindOrRegisterDisplayIntAssignerFunction( functionId, initVal );
            return readonlyIntFn;
        }


        /// <summary>
        /// success is true only when the pool exists and registration returns non-null. With no
        /// pool, resourcePool?.Register... evaluates to null, and null != null is false, so the
        /// method returns false without calling anything. In that case two errors are logged, one
        /// from FindResourcePool and one here. The int variant below works the same way.
        /// </summary>
        public bool CreateLgxSwitchLedAssignerControlViewModel( string lgxPathExtension, string controlName, RegularAndRegularity pluginRegularAndRegularity )
        {
            bool success;
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"CreateLgxSwitchLedAssignerControlViewModel called with \"{controlName}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            success = resourcePool?.RegisterLgxSwitchLedAssignerControlViewModel( lgxPathExtension, controlName ) != null;
            if( !success)
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"CreateLgxSwitchLedAssignerControlViewModel failed to create with \"{controlName}\" plugin {pluginRegularAndRegularity}" );
            return success;
        }

        public bool CreateLgxIntAssignerControlViewModel( string lgxPathExtension, string controlName, RegularAndRegularity pluginRegularAndRegularity )
        {
            bool success;
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"CreateLgxIntAssignerControlViewModel called with \"{controlName}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            success = resourcePool?.RegisterLgxIntAssignerControlViewModel( lgxPathExtension, controlName ) != null;
            if( !success)
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"CreateLgxIntAssignerControlViewModel failed to create with \"{controlName}\" plugin {pluginRegularAndRegularity}" );
            return success;
        }

        /// <summary>
        /// Lookup only: unlike the Create methods it registers nothing here. It returns whatever
        /// the pool returns, or null when there is no pool for the key.
        /// </summary>
        public LgxSwitchLedAssignerControlViewModel FindLgxSwitchLedAssignerControlViewModel( string lgxPathExtension, string controlName, RegularAndRegularity pluginRegularAndRegularity )
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindLgxSwitchLedAssignerControlViewModel called with \"{controlName}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindLgxSwitchLedAssignerControlViewModel( lgxPathExtension, controlName );
        }


        /// <summary>
        /// This and the following wrappers up to the read-only string function differ only in the
        /// pool method they call. Each returns the pool's result, or null when no pool exists for
        /// the key.
        /// </summary>
        public ClearableEventAssignerControl FindOrCreateClearableEventAssignerControl( ControlId controlId, RegularAndRegularity pluginRegularAndRegularity )
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateClearableEventAssignerControl called with \"{controlId}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterClearableEventAssignerControl( controlId );
        }

        public SelectedPluginFunction FindOrCreateSelectedPluginFunction( FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity )
        {

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateSelectedPluginFunction called with \"{functionId}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterSelectedPluginFunction( functionId );
        }

        public SelectedDawTrackFunction FindOrCreateSelectedDawTrackFunction( FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity )
        {

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateSelectedDawTrackFunction called with \"{functionId}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterSelectedDawTrackFunction( functionId );
        }
        public ReadonlyLedAssignerFunction FindOrCreateReadonlyLedAssignerFunction( FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity )
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateReadonlyLedAssignerFunction called with \"{functionId}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterReadonlyLedAssignerFunction( functionId );
        }

        public ReadonlyStringAssignerFunction FindOrCreateReadonlyStringAssignerFunction( FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity )
        {

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateReadonlyStringAssignerFunction called with \"{functionId}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterReadonlyStringAssignerFunction( functionId );
        }

        /// <summary>
        /// The four ids are passed to the pool unchanged and in the same order; nothing here checks
        /// them against each other or against the key.
        /// </summary>
        public FunctionForwardingAssignerFunction<LedValueEventArgs> FindOrCreateLedValueFunctionForwardingAssignerFunction( FunctionId forwardingFunctionId,
            FunctionId selectorFunctionId,
            FunctionId ledOffFunctionId,
            FunctionId ledOnFunctionId,
            RegularAndRegularity pluginRegularAndRegularity )
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateLedValueFunctionForwardingAssignerFunction called with \"{forwardingFunctionId}\" selFn=\"{selectorFunctionId}\" " +
                                                                                $"offFn=\"{ledOffFunctionId}\" onFn=\"{ledOnFunctionId}\", plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterLedValueFunctionForwardingAssignerFunction( forwardingFunctionId, selectorFunctionId, ledOffFunctionId, ledOnFunctionId );
        }

        /// <summary>
        /// Both ids go to the pool in the given order, but only the colour id is written to the
        /// trace message.
        /// </summary>
        public ArgbToLedColourTypeAssignerFunction FindOrCreateArgbToLedColourTypeAssignerFunction(
            FunctionId colourFunctionId,
            FunctionId ledColourTypeFunctionId,
            RegularAndRegularity pluginRegularAndRegularity )
        {
            s_trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateArgbToLedColourAdapter called with \"{colourFunctionId}\", plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            return resourcePool?.FindOrRegisterArgbToLedColourTypeAssignerFunction( colourFunctionId, ledColourTypeFunctionId );
        }

        /// <summary>
        /// Returns nothing, so a caller cannot tell whether a pool was found. A missing pool means
        /// no adapter is registered, and the failure shows only in the FindResourcePool error log.
        /// </summary>
        public void CreatePluginDawSendsTextAdapter(
            FunctionId dawSendOnFuncId,
            FunctionId textAdapterFuncId,
            RegularAndRegularity pluginRegularAndRegularity )
        {
            s_trace.TraceEvent( System.Diagnostics.TraceEventType.Verbose, 0, $"CreatePluginDawSendsTextAdapter called with \"{dawSendOnFuncId}\", plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool( pluginRegularAndRegularity );
            resourcePool?.RegisterPluginDawSendsTextAdapter( dawSendOnFuncId, textAdapterFuncId );
        }

        /// <summary>
        /// Same find-or-register shape as the int functions above: initVal goes to the pool
        /// unchanged, and the result is null when no pool exists.
        /// </summary>
        public ReadonlyRegularityRegularAssignerFunction FindOrCreateReadonlyRegularityRegularAssignerFunction(FunctionId functionId, RegularAndRegularity pluginRegularAndRegularity, RegularityRegularValueEventArgs initVal)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrCreateReadonlyRegularityRegularAssignerFunction called with \"{functionId}\" plugin {pluginRegularAndRegularity}" );
            PluginAssignerResourcePool resourcePool = FindResourcePool(pluginRegularAndRegularity);
            var readonlyRegularityRegularFn = resourcePool?.FindOrRegisterReadonlyRegularityRegularAssignerFunction(functionId, initVal);
            return readonlyRegularityRegularFn;
        }
        /// <summary>
        /// The dictionary read happens under m_lock, and the error trace is written after the lock
        /// is released. Every public Find or Create method relies on this lookup, so a null here is
        /// what turns their results into null or false.
        /// </summary>
        private PluginAssignerResourcePool FindResourcePool( RegularAndRegularity regularAndRegularity )
        {
            lock( m_lock )
            {
                if( m_allPluginAssignerResources.TryGetValue( regularAndRegularity, out PluginAssignerResourcePool pluginResourcePool ) )
                    return pluginResourcePool;
            }

            s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, $"FindResourcePool called for {regularAndRegularity}, but no valid resource pool was found!" );
            return null;
        }
    }
}
