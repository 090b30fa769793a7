using System;
using PRIRORA.DrameTia;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums.DawControl;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    /// <summary>
    /// Semi-opaque blob of data required an instance of a <see cref="ISpecialisedPluginFactory"/> to process an '<see cref="HostToCrmMessageType.PLUGIN_INSTANTIATE"/>' message.
    /// </summary>
    /// <seealso cref="PluginUpdateData" />
    public class PluginInstantiationData : PluginUpdateData
    {
        /// <summary>
        /// Carries everything a specialised factory needs to build a plugin from an instantiate
        /// message. All values are fixed at construction and never change afterwards.
        /// </summary>
        public PluginInstantiationData(RegularAndRegularity pluginRegularAndRegularity, PluginHost host, PluginWrapperType wrapperType, long version, long instantiationTime, PluginInformationControlsAndFunctions ctrlsAndFunctions) :
            base(pluginRegularAndRegularity)
        {
            Host = host;
            WrapperType = wrapperType;
            CodeVersion = version;
            // InstantiationTime orders plugins that share a track index, and also orders plugins
            // that have no track index.
            InstantiationTime = instantiationTime;
            ControlsAndFunctions = ctrlsAndFunctions;
        }

        public PluginHost Host { get; }
        public PluginWrapperType WrapperType { get; }
        public long CodeVersion { get; }
        public long InstantiationTime { get; }
        public PluginInformationControlsAndFunctions ControlsAndFunctions { get; }

        public override string ToString()
        {
            return $"{base.ToString()} {Host} {WrapperType} InstantiationTime={InstantiationTime} Ver {CodeVersion}";
        }
    }

    /// <summary>
    /// Semi-opaque blob of data required an instance of a <see cref="IPluginFactory"/> to process the functions associated with a <see cref="PluginProxy"/>.
    /// </summary>
    /// <seealso cref="PluginUpdateData" />
    public class PluginFunctionsCreatedData : PluginUpdateData
    {
        /// <summary>
        /// Holds only the plugin identity, with no extra payload alongside it.
        /// </summary>
        public PluginFunctionsCreatedData(RegularAndRegularity pluginRegularAndRegularity) : base(pluginRegularAndRegularity) {}
    }

    /// <summary>
    /// Semi-opaque blob of data required an instance of a <see cref="IPluginFactory"/> to handle disconnection of a <see cref="PluginProxy"/>.
    /// </summary>
    /// <seealso cref="PluginUpdateData" />
    public class PluginDisconnectionData : PluginUpdateData
    {
        /// <summary>
        /// CloseReason is kept so the handler can tell why the plugin's connection ended.
        /// </summary>
        public PluginDisconnectionData(RegularAndRegularity pluginRegularAndRegularity, ConnectionCloseReason reason) :
            base(pluginRegularAndRegularity)
        {
            CloseReason = reason;
        }

        public ConnectionCloseReason CloseReason { get; }

        public override string ToString()
        {
            return "PluginDisconnectionData " + base.ToString();
        }
    }
    
    /// <summary>
    /// Semi-opaque blob of data required an instance of a <see cref="IPluginFactory"/> for the execution of a '<see cref="CrmCommand.MOVE_PLUGIN"/>' command.
    /// </summary>
    /// <seealso cref="PluginUpdateData" />
    public class PluginMoveData : PluginUpdateData
    {
        /// <summary>
        /// A move names no single plugin, so the base gets RegularAndRegularity.Empty. Source and
        /// Dest are positions, not plugin identities.
        /// </summary>
        public PluginMoveData(int source, int dest):
            base(RegularAndRegularity.Empty)
        {
            Source = source;
            Dest = dest;
        }

        public int Source { get; }
        public int Dest { get; }

        public override string ToString()
        {
            return $"PluginMoveData {Source} {Dest}";
        }
    }

    /// <summary>
    /// Dummy subclass used to indicate that all plugins should be numbered according to instantiation time.
    /// </summary>
    /// <seealso cref="PluginUpdateData" />
    public class NumberAllPluginsByInstantiationTimeData : PluginUpdateData
    {
        /// <summary>
        /// Acts purely as a marker: the type itself is the request, so no plugin identity is set.
        /// </summary>
        public NumberAllPluginsByInstantiationTimeData() : base(RegularAndRegularity.Empty) { }
        public override string ToString()
        {
            return "NumberAllPluginsByInstantiationTimeData";
        }
    }

    /// <summary>
    /// Dummy subclass used to indicate that all plugins should be checked, ready for asking a host to renumber, or to action cancelling the renumbering process.
    /// </summary>
    /// <seealso cref="PluginUpdateData" />
    public class CheckPluginsData : PluginUpdateData
    {
        /// <summary>
        /// CheckCancelled starts false and can only be changed by the sender after construction.
        /// </summary>
        public CheckPluginsData() : base(RegularAndRegularity.Empty) { }
        public override string ToString()
        {
            return $"CheckPluginsData CheckCancelled {CheckCancelled}";
        }

        /// <summary>
        /// If false, the plugins are not to be checked for the ability to be numbered, because the numbering process has been cancelled.
        /// </summary>
        public bool CheckCancelled { get; set; }
    }

    /// <summary>
    /// Container for semi-opaque blobs of data used by a (derived) instance of a <see cref="IPluginFactory"/> to perform an action.
    /// </summary>
    /// <seealso cref="EventArgs" />
    public class PluginUpdateDataChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Wraps one update blob so it can travel through a standard EventArgs-based event.
        /// </summary>
        public PluginUpdateDataChangeEventArgs(PluginUpdateData updateData)
        {
            Data = updateData;
        }

        public PluginUpdateData Data { get; }
    }
}
