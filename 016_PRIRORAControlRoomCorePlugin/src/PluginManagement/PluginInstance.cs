/*
 * Represents one connected plugin on the control-room side. The constructor claims an assigner
 * resource pool for the plugin type, registers a meter slot and the per-instance selection and
 * identity functions, and then reports creation through a callback. The plugin then sends function
 * registrations to RegisterFunctionReceived until an end-of-functions request closes registration
 * and fires the end-of-function callback. Value and prepare messages are routed by hash ID to the
 * registered AudioParameterAssignerFunction. Values that arrive before registration closes are
 * buffered and later only logged and discarded. A single lock guards the hash map, and meter data
 * goes to the PluginDataManager slot chosen at construction.
 */
using ProtoBuf;
using PRIRORA.ControlRoomCore.Comms;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Plugin.Comms;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.Diagnostics;
using PRIRORA.DrameTia;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Hashing;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using LogitonixAssignerArgs = PRIRORA.NetworkTypes.LogitonixAssignerArgs;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
    /// <summary>
    /// Subclass constructors run after this constructor has finished, so they already see
    /// PluginRegularAndRegularity and can compare it with Empty before adding their own functions.
    /// </summary>
    public class PluginInstance
    {
        #region Constants
        #endregion //Constants

        #region Fields

        [NotNull]
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( nameof(PluginInstance), SourceLevels.Off );

        /// <summary>
        /// Set once by the end-of-functions request and never cleared. After that,
        /// RegisterFunctionReceived refuses new functions and unmatched values are no longer
        /// buffered.
        /// </summary>
        private bool m_hasFinishedCreatingFunctions;
        /// <summary>
        /// Null until the first unmatched value arrives before end-of-functions. HandleEarlyValues
        /// disposes the copied streams and sets this back to null.
        /// </summary>
        private List<EarlyValueEventArgsReceived> m_earlyValueEventArgsReceivedList;

        [NotNull]
        private readonly OnEndOfFunctionCreation m_endOfFunctionCreationCallback;

        [NotNull]
        private readonly PluginDisconnecting m_disconnectingCallback;

        [NotNull, ItemNotNull]
        private readonly Dictionary<long, AudioParameterAssignerFunction> m_hashIdsToFunctions = new Dictionary<long, AudioParameterAssignerFunction>();

        [NotNull]
        private readonly object m_functionRegistrationLock = new object();

        #endregion //Fields

        #region Constructors

        public PluginInstance([NotNull] PluginRemoteConnection newConnection, [NotNull] PluginConfigMessage configMessage, [NotNull] PluginInstanceCreation creationCallback,
                              [NotNull] OnEndOfFunctionCreation endOfFunctionCreationCallback, [NotNull] PluginDisconnecting disconnectingCallback)
        {
            PriroraAssert.Assert( newConnection != null );

            // 1. Construct the PluginInstance object such that it can be used to receive and handle function calls from the plugin.

            // a) cache only necessary parameters for state of plugin instance
            PluginType = configMessage.PluginType;
            InstantiationTime = configMessage.InstantiationTime;
            // HostType is read from the message's Daw field, and WrapperType from the message's
            // HostType field.
            HostType = configMessage.Daw;
            WrapperType = configMessage.HostType;
            PluginCodeVersion = configMessage.PluginCodeVersion;

            // b) Request an Assigner resource pool sufficient for the set of functions this type of plugin may require
            PluginRegularAndRegularity = PluginAssignerResourceAllocator.Instance.AllocatePluginAssignerResourcePool(newConnection, PluginType);

            // Computed before the Empty check, so it is set even when allocation fails. It is the
            // offset of Regular from Regularity.Min(): for example, a Regular of 5 with Min()
            // returning 1 gives slot 4.
            MeterSlotNumber = Regular - Regularity.Min();

            m_endOfFunctionCreationCallback = endOfFunctionCreationCallback;
            m_disconnectingCallback = disconnectingCallback;
            
            // When the allocator returns Empty, Connection is not assigned and no slot or
            // functions are registered. creationCallback is not called either, so subscribers
            // never learn of this instance.
            if (PluginRegularAndRegularity.Equals( RegularAndRegularity.Empty ))
            {
                // We can't look up a regularity if the assigner resource allocator did not have a valid slot
            }
            else
            {
                // c) continue to populate the object
                Connection = newConnection;

                // update slot map in the meter data manager
                Singleton<PluginDataManager>.Instance.AddOrResetSlotId( PluginType, MeterSlotNumber, false );

                // Publishes the slot number as a read-only function named MeterDataSlot, scoped to
                // this instance's regularity and regular.
                PluginAssignerResourceAllocator.Instance.FindOrCreateReadonlyIntAssignerFunction(
                    new FunctionId( "MeterDataSlot", Regularity, Regular ),
                    PluginRegularAndRegularity,
                    MeterSlotNumber );


                // Create function wrappers for all per-instance LGC functions
                PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel( "Selects", $"IsSelected[{Regular}]", PluginRegularAndRegularity );
                PluginAssignerResourceAllocator.Instance.CreateLgxSwitchLedAssignerControlViewModel( "Selects", $"IsTrackSelected[{Regular}]", PluginRegularAndRegularity );
                // The scope name carries the regularity: for example, a BusComp regularity gives
                // "PluginControls.BusComp".
                Connection.SetLgxVmRootScopeName( $"PluginControls.{Regularity.ToString()}", Regular );

                PluginAssignerResourceAllocator.Instance.FindOrCreateReadonlyRegularityRegularAssignerFunction(
                    new FunctionId( "PluginRegularAndRegularity", Regularity, Regular ),
                    PluginRegularAndRegularity,
                    new RegularityRegularValueEventArgs( Regularity, Regular ) );


                // 2. Signal the calling thread now it is safe to call Plugin assigner functions.
                creationCallback( new LogitonixAssignerArgs.PluginInstanceValueEventArgs( Regularity, Regular, HostType, InstantiationTime, WrapperType, PluginCodeVersion ) );
            }
        }

        #endregion //Constructors

        #region Properties

        public long InstantiationTime { get; }

        public PluginHost HostType { get; }

        public PluginType PluginType { get; }

        public PluginWrapperType WrapperType { get; }

        public long PluginCodeVersion { get; }

        [NotNull]
        public PluginRemoteConnection Connection { get; }

        /// <summary>
        /// Both this and Regular are read from PluginRegularAndRegularity on every access.
        /// </summary>
        public AssignerRegularity Regularity => PluginRegularAndRegularity.Regularity;

        public int Regular => PluginRegularAndRegularity.Regular;
        public RegularAndRegularity PluginRegularAndRegularity { get; }
        private int MeterSlotNumber { get; }

        [NotNull]
        private String DebugId => "[" + PluginRegularAndRegularity + "]";

        #endregion //Properties

        #region Public Methods

        [CanBeNull, ItemNotNull]
        public HashSet<string> GetAudioParameterFunctionNames()
        {
            // Returns null, not a partial set, until end-of-functions arrives, so callers must
            // handle null.
            if ( !m_hasFinishedCreatingFunctions )
            {
                // Not had the EOF message yet.
                return null;
            }

            lock ( m_functionRegistrationLock )
            {
                // ToHashSet collapses the duplicates left because each function is stored under
                // two hash keys.
                return m_hashIdsToFunctions.Values.Select( func => func.Id.Name ).ToHashSet();
            }
        }

        /// <summary>Must call this method when the LGC sends prepare call messages (from the plugin) to the LGC to allow it to prepare event args to use for when the LGC sends value messages.</summary>
        public void PrepareEventArgsReceived(long hashId, [NotNull] MemoryStream stream)
        {
            lock ( m_functionRegistrationLock )
            {
                AudioParameterAssignerFunction func;
                // An unknown hash is only traced. Prepare data, unlike value data, is never
                // buffered for later.
                if ( m_hashIdsToFunctions.TryGetValue( hashId, out func ) )
                {
                    func.HandleNewPluginPrepareData( stream );
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, $"{DebugId} Could not set new prepare data for hashId {hashId}, no assigner function found" );
                }
            }
        }

        /// <summary>
        /// Buffered values are never applied to a function. Each one is traced as an error, naming
        /// the function if it has registered since, and its copied stream is then disposed.
        /// Dropping the list afterwards makes later calls do nothing.
        /// </summary>
        private void HandleEarlyValues()
        {
            if ( m_earlyValueEventArgsReceivedList != null )
            {
                foreach ( var evt in m_earlyValueEventArgsReceivedList )
                {
                    AudioParameterAssignerFunction func;
                    if ( m_hashIdsToFunctions.TryGetValue( evt.HashId, out func ) )
                    {
                        s_trace.TraceEvent( TraceEventType.Error, 0, $"{DebugId} Early value received for function: {evt.HashId} -> {func.Id}" );
                    }
                    else
                    {
                        s_trace.TraceEvent( TraceEventType.Error, 0, $"{DebugId} Early value received for function with hash ID: {evt.HashId} did not find function." );
                    }
                    evt.Stream.Dispose();
                }

                m_earlyValueEventArgsReceivedList.Clear();
                m_earlyValueEventArgsReceivedList = null;
            }
        }

        /// <summary>Must call this method when the LGC receives value messages from the plugin.</summary>
        public void ValueEventArgsReceived(long hashId, [NotNull] MemoryStream stream)
        {
            lock ( m_functionRegistrationLock )
            {
                AudioParameterAssignerFunction func;
                if ( m_hashIdsToFunctions.TryGetValue( hashId, out func ) )
                {
                    // Both the parameter hash and the gesture-event hash map to this one function,
                    // so the hash that matched is passed along with the data.
                    func.HandleNewPluginValueData( hashId, stream );
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0,
                                        $"{DebugId} ValueEventArgsReceived: Could not set new value for hashId {hashId}, no assigner function found (finished creating {m_hasFinishedCreatingFunctions})"
                                      );

                    // After end-of-functions, an unmatched value is only traced and then dropped.
                    if ( !m_hasFinishedCreatingFunctions )
                    {
                        // If functions are not created yet (between plugin instance creation and first end-of-function message)
                        // store a copy of this event
                        if ( m_earlyValueEventArgsReceivedList == null )
                        {
                            m_earlyValueEventArgsReceivedList = new List<EarlyValueEventArgsReceived>();
                        }

                        // create new stream for said received (only copies stream)
                        var newStream = new MemoryStream();
                        // CopyTo reads from the stream's current position to its end and leaves
                        // the copy positioned at its end. The buffered data stays separate from
                        // the caller's stream.
                        stream.CopyTo( newStream );
                        m_earlyValueEventArgsReceivedList.Add( new EarlyValueEventArgsReceived( hashId, newStream ) );
                    }
                }
            }
        }

        public void ProcessMeterData([NotNull] MemoryStream stream)
        {
            // protobuf-net reads a whole PluginMeterDataMessage from the stream's current
            // position.
            var pluginMeterData = Serializer.Deserialize<PluginMeterDataMessage>( stream );

            Singleton<PluginDataManager>.Instance.NewData( PluginType, MeterSlotNumber, pluginMeterData );
        }

        public void RegisterFunctionReceived([NotNull] MemoryStream stream)
        {
            // Once registration has closed, the request is rejected with an assert and the stream
            // is left unread.
            if ( m_hasFinishedCreatingFunctions )
            {
                PriroraAssert.Assert( false, "Cannot add further functions to this plugin after receipt of End of Function message" );
                return;
            }
            var request = Serializer.Deserialize<PluginAssignerFunctionRequest>( stream );

            if ( request.AssignerFunctionType == PluginAssignerFunctionType.PAFT_EndOfFunctions )
            {
                // No more functions will be configured by the plugin.
                m_hasFinishedCreatingFunctions = true;

                // The guard avoids building the function-name list when verbose tracing is off.
                // The lock is taken because that list enumerates the shared map.
                if ( s_trace.Switch.ShouldTrace( TraceEventType.Verbose ) )
                {
                    lock ( m_functionRegistrationLock )
                    {
                        s_trace.TraceEvent( TraceEventType.Verbose, 0,
                                            $"{DebugId} OnRegisterFunctionReceived Plugin sent EndOfFunctions for connection {Connection.InstanceIdentifier} {PluginRegularAndRegularity}" );
                        s_trace.TraceEvent( TraceEventType.Verbose, 0, $"{DebugId} OnRegisterFunctionReceived Functions are: {m_hashIdsToFunctions.Values.Select( v => v.Name ).AsString()}" );
                    }
                }

                // Subscribers are notified before the buffered early values are discarded.
                m_endOfFunctionCreationCallback( new RegularityRegularValueEventArgs( Regularity, Regular ) );

                HandleEarlyValues();
                return;
            }

            // Check this function not already registered (or conflicting hash)
            var func = FindOrCreateFunction( request.AssignerFunctionIdentifier, request.AssignerFunctionType, out bool newFunctionCreated );

            // Undo processing is tightly integrated between the plugins and the LGC
            if ( request.AssignerFunctionIdentifier == "BeginUndoTransaction" && newFunctionCreated && func != null )
            {
                Singleton<PluginUndoableActionControllerStore>.Instance.GetPluginUndoableActionController( PluginRegularAndRegularity ).RegisterBeginUndoTransactionFunction
                    ( new NetworkFunctionId( func.Id ) );
            }
        }

        internal void OnRemoteConnectionDisconnecting( [NotNull] ConnectionCloseReason closeReason )
        {
            if ( m_disconnectingCallback != null )
            {
                // Subscribers are told first, and only then is meter serialization and UDP sending
                // for this slot switched off.
                m_disconnectingCallback( new PluginDisconnectingEventArgs( Regularity, Regular, closeReason ) );

                // stop sending meter data for the DAW
                Singleton<PluginDataManager>.Instance.DisableSlotSerializationAndUdpSending( PluginType, MeterSlotNumber, true );
            }
        }

        /// <summary>
        /// Finds or creates a function for the given plugin parameter name. </summary>
        [CanBeNull]
        private AudioParameterAssignerFunction FindOrCreateFunction( string functionName, PluginAssignerFunctionType type, out bool newFunctionCreated )
        {
            newFunctionCreated = false;

            lock ( m_functionRegistrationLock )
            {
                // Checks both hashes derived from the name, the plain one and the one with the
                // ".GestureEvent" suffix. A clash on either one refuses the whole function.
                if ( m_hashIdsToFunctions.ContainsKey( HashingJuce.GetJuceHash( functionName ) ) || m_hashIdsToFunctions.ContainsKey( HashingJuce.GetJuceHash( functionName + ".GestureEvent" ) ) )
                {
                    PriroraAssert.Assert( false, "Attempt to add a new plugin assigner function with a duplicate hashId (or conflicting hashId)" );
                    return null;
                }

                if ( s_trace.Switch.ShouldTrace( TraceEventType.Verbose ) )
                {
                    s_trace.TraceEvent( TraceEventType.Verbose,
                                        0,
                                        $"{DebugId} Requested a function for param '{functionName}' type {type}"
                                      );
                }

                // Passes this instance to the allocator. newFunctionCreated is true only when the
                // allocator made a new function rather than reusing one.
                var func = PluginAssignerResourceAllocator.Instance.FindOrCreateAudioParameterAssignerFunction(
                    type,
                    functionName,
                    this,
                    out newFunctionCreated
                );


                if ( func != null )
                {
                    // Dictionary.Add throws if either hash is already a key, so both keys must be
                    // free for the function to be stored.
                    m_hashIdsToFunctions.Add( func.PluginParameterHashId, func );
                    m_hashIdsToFunctions.Add( func.GestureEventHashId, func );
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, $"{DebugId} NULL function for '{functionName}' type {type}" );
                }

                return func;
            }
        }

        #endregion //Public Methods

        #region Private methods

        #endregion //Private methods

        #region Information Display

        public override string ToString()
        {
            // When no early values were buffered, the null-conditional Count turns into empty
            // brackets in the text.
            return

                // Display whether this is a native plugin or not (native to regular and regularity), the DAW identifier for the config and when it was created
                $"{HostType} {PluginRegularAndRegularity} Creation Time={InstantiationTime} " +

                // Display the number of functions that have been created for the plugin or warn that the creation phase isn't finished yet
                $"Func Count={m_hashIdsToFunctions.Count} {( m_hasFinishedCreatingFunctions ? "(All functions created)" : $"(FUNCTION CREATION NOT FINISHED! Early Arg Count=[{m_earlyValueEventArgsReceivedList?.Count}])" )}";
        }

        #endregion //Information Display

        #region Nested Types

        /// <summary>
        /// PluginManager supplies these three callbacks, which are invoked at construction, at
        /// end-of-functions and at disconnection respectively.
        /// </summary>
        public delegate void       PluginInstanceCreation( LogitonixAssignerArgs.PluginInstanceValueEventArgs instanceValueEventArgs );
        public delegate void       OnEndOfFunctionCreation( RegularityRegularValueEventArgs regularityRegularValueEventArgs );
        public delegate void       PluginDisconnecting( PluginDisconnectingEventArgs pluginDisconnectingEventArgs );

        /// <summary>
        /// Holds a private copy of an early value's stream. HandleEarlyValues disposes it.
        /// </summary>
        private class EarlyValueEventArgsReceived
        {
            public EarlyValueEventArgsReceived( long hashId, [NotNull] MemoryStream stream )
            {
                HashId = hashId;
                Stream = stream;
            }

            public long HashId { get; }

            [NotNull]
            public MemoryStream Stream { get; }
        }

        #endregion //Nested Types
    }
}
