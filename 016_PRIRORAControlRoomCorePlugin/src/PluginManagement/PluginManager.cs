/*
 * Owns the single PluginConnectionManager that discovers plugins, and builds the PluginInstance
 * subclass that matches each connection's configuration message. It republishes each instance's
 * lifecycle callbacks as static events through private handlers. Those handlers raise the events
 * with a null sender, log any subscriber exception and rethrow it. Channel-strip types get an
 * extra step at end of function creation: it builds forwarding, colour and send-text functions
 * before the functions-created event is raised.
 */
#region USINGS

using System;
using System.Diagnostics;
using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

#endregion //USINGS

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    public class PluginManager
    {
        #region Fields

        /// <summary>
        /// Unlike PluginInstance, this source traces at Information level, so creation errors and
        /// subscriber exceptions are logged by default.
        /// </summary>
        private static readonly SeverityTraceSource s_trace   = new SeverityTraceSource( nameof(PluginManager), SourceLevels.Information );
        /// <summary>
        /// The events are static and shared by all instances, and are always raised with a null
        /// sender.
        /// </summary>
        public static event EventHandler<LogitonixAssignerArgs.PluginInstanceValueEventArgs> PluginInstanceCreated;
        public static event EventHandler<RegularityRegularValueEventArgs> PluginInstanceFunctionsCreated;
        public static event EventHandler<PluginDisconnectingEventArgs> PluginInstanceDisconnecting;

        #endregion //Fields

        #region Lazy singleton pattern

        /// <summary>
        /// Lazy's default mode is thread-safe, so one PluginManager and its connection manager are
        /// created on the first access to Instance.
        /// </summary>
        private static readonly Lazy<PluginManager> s_lazy = new Lazy<PluginManager>( () => new PluginManager() );

        public static PluginManager Instance => s_lazy.Value;

        private PluginConnectionManager ThePluginConnectionManager { get; }

        private PluginManager()
        {
            ThePluginConnectionManager = new PluginConnectionManager( "PluginConnectionManager" );
        }

        #endregion //Lazy singleton pattern

        #region Public methods

        public void StartPluginDiscovery()
        {
            // Starts the broadcasting that lets plugins find and connect to this process.
            ThePluginConnectionManager.StartBroadcasting();
        }

        public void StopPluginDiscovery()
        {
            // Stops broadcasting and also closes the connections that already exist.
            ThePluginConnectionManager.StopBroadcastingAndCloseConnections();
        }
        #endregion //Public Methods

        #region Event Handling - Pass on to subscribers
        private static void OnPluginInstanceCreated(LogitonixAssignerArgs.PluginInstanceValueEventArgs e)
        {
            try
            {
                PluginInstanceCreated?.Invoke( null, e );
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, $"{nameof( OnPluginInstanceCreated )} threw {ex}" );
                // The rethrow carries the exception back to the PluginInstance that invoked the
                // callback. For creation, that means it propagates out of the instance's
                // constructor.
                throw;
            }
        }

        private static void OnChannelStripPluginInstanceFunctionsCreated( RegularityRegularValueEventArgs e )
        {
            // One selector function is shared by all of this instance's forwarding functions. Its
            // regularity is DAW_AssigningUs and both of its numbers are 0.
            FunctionId hostTrackSelectedRadioFnId = new FunctionId( "PanAndFaderLevelSetToPlugins", AssignerRegularity.DAW_AssigningUs, 0, 0 );

            // Two passes, plain and "Reset." prefixed. For example, the second pass builds
            // "Reset.DawPanOrPluginPan" from "Reset.DawPan" and "Reset.Pan", for four forwarding
            // functions in total.
            foreach ( var resetModifier in new[] { "", "Reset." } )
            {
                FunctionId pluginPanFunctionId = new FunctionId( resetModifier + "Pan", e.Regularity, e.Regular );
                FunctionId dawPanFunctionId = new FunctionId( resetModifier + "DawPan", e.Regularity, e.Regular );
                FunctionId dawPanOrPluginPanFunctionId = new FunctionId( resetModifier + "DawPanOrPluginPan", e.Regularity, e.Regular );
                
                FunctionId pluginFaderLevelFunctionId = new FunctionId( resetModifier + "FaderLevel", e.Regularity, e.Regular );
                FunctionId dawFaderLevelFunctionId = new FunctionId( resetModifier + "DawFaderLevel", e.Regularity, e.Regular );
                FunctionId dawFaderLevelOrPluginFaderLevelFunctionId = new FunctionId( resetModifier + "DawFaderLevelOrPluginFaderLevel", e.Regularity, e.Regular );

                PluginAssignerResourceAllocator.Instance.FindOrCreateLedValueFunctionForwardingAssignerFunction( dawPanOrPluginPanFunctionId, hostTrackSelectedRadioFnId, dawPanFunctionId, pluginPanFunctionId,
                                                                                                                 e.RegularAndRegularity
                                                                                                               );
                PluginAssignerResourceAllocator.Instance.FindOrCreateLedValueFunctionForwardingAssignerFunction( dawFaderLevelOrPluginFaderLevelFunctionId, hostTrackSelectedRadioFnId,
                                                                                                                 dawFaderLevelFunctionId, pluginFaderLevelFunctionId, e.RegularAndRegularity
                                                                                                               ); 
            }
            
            {
                var hostTrackColourFnId = new FunctionId( "HostTrackColour", e.Regularity, e.Regular );
                var hostTrackLedColourTypeFnId = new FunctionId( "HostTrackColour.LedColourType", e.Regularity, e.Regular );

                // Derives the HostTrackColour.LedColourType function from HostTrackColour for this
                // instance.
                PluginAssignerResourceAllocator.Instance.FindOrCreateArgbToLedColourTypeAssignerFunction( hostTrackColourFnId, hostTrackLedColourTypeFnId, e.RegularAndRegularity );
            }

            // Create daw send on button icons and text
            for ( int dawSendOnIndex = 1; dawSendOnIndex <= 8; dawSendOnIndex++ )
            {
                var dawSendOnFNID = new FunctionId( "DawSendOn" + dawSendOnIndex, e.Regularity, e.Regular );
                var dawSendOnTextFNID = new FunctionId( $"DawSendOn{dawSendOnIndex}.TextAdapter", e.Regularity, e.Regular );

                PluginAssignerResourceAllocator.Instance.CreatePluginDawSendsTextAdapter( dawSendOnFNID, dawSendOnTextFNID, e.RegularAndRegularity );
            }
            // The event is raised only after every derived function above exists, so subscribers
            // can rely on them.
            OnPluginInstanceFunctionsCreated( e );
        }
        private static void OnPluginInstanceFunctionsCreated(RegularityRegularValueEventArgs e)
        {
            try
            {
                PluginInstanceFunctionsCreated?.Invoke( null, e );
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, $"{nameof( OnPluginInstanceFunctionsCreated )} threw {ex}" );
                throw;
            }
        }

        private static void OnPluginInstanceDisconnecting(PluginDisconnectingEventArgs disconnectingEventArgs)
        {
            try
            {
                PluginInstanceDisconnecting?.Invoke( null, disconnectingEventArgs );
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, $"{nameof( OnPluginInstanceDisconnecting )} threw {ex}" );
                throw;
            }
        }
        #endregion // event

        // Create and provide a new PluginInstance based on the configuration message
        public PluginInstance CreatePluginInstanceForConnection( PluginRemoteConnection connection, PluginConfigMessage configMessage )
        {
            PluginInstance pi = null;

            // A missing host leaves pi null and constructs nothing, so no pool is allocated and no
            // event is raised.
            if ( configMessage.Daw != PluginHost.PluginHostNotSet )
            {
                // Channel-strip types get OnChannelStripPluginInstanceFunctionsCreated, while the
                // bus-comp and meter types get the plain functions-created handler.
                if ( configMessage.PluginType == PluginType.EPT_NativeChannelStrip )
                {
                    pi = new NativeChannelStripPluginInstance( connection, configMessage, OnPluginInstanceCreated, OnChannelStripPluginInstanceFunctionsCreated,OnPluginInstanceDisconnecting );
                }
                else if ( configMessage.PluginType == PluginType.EPT_NativeBusComp )
                {
                    pi = new NativeBusCompPluginInstance( connection, configMessage, OnPluginInstanceCreated, OnPluginInstanceFunctionsCreated,OnPluginInstanceDisconnecting );
                }
                else if ( configMessage.PluginType == PluginType.EPT_4k_B || configMessage.PluginType == PluginType.EPT_4k_E )
                {
                    pi = new Prirora4kChannelStripPluginInstance( connection, configMessage, OnPluginInstanceCreated, OnChannelStripPluginInstanceFunctionsCreated,OnPluginInstanceDisconnecting );
                }
                else if ( configMessage.PluginType == PluginType.EPT_Meter ) 
                {
                    pi = new PriroraMeterPluginInstance( connection, configMessage, OnPluginInstanceCreated, OnPluginInstanceFunctionsCreated,OnPluginInstanceDisconnecting );
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Unrecognized plugin type requested - {0}", configMessage.PluginType );
                }
            }
            else
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "Unrecognized DAW host type requested - {0}", configMessage.Daw );
            }
            // Returns null for an unknown plugin type or an unset host, so callers must check. If
            // allocation succeeded, PluginInstanceCreated has already fired before this returns.
            return ( pi );
        }
    }
}
