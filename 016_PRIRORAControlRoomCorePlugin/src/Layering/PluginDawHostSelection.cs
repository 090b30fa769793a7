/*
 * Lets one DAW host be selected at a time and exposes host-independent AppInstance1 assigner
 * functions that forward to the selected host's per-host functions. It listens to the active host
 * list published under ActivePluginDawHostRegulars, enables the matching per-host switch
 * functions, and moves the selection when that list first fills or becomes empty. A terminal
 * command can also set the selection. Each forwarding function holds one target FunctionId per
 * host, and the selected host number minus one picks the target. Init reads
 * PerDawHostPluginInfoManager.TheInstance, so it must run after that manager's Init.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.CmdInterp;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class PluginDawHostSelection : Singleton<PluginDawHostSelection>
    {
        private FunctionId SelectedDawHostFnId => m_selectedDawHostRegularFunction.Id;

        /// <summary>
        /// Holds one switch function per host regular, all created in Init. The display handler
        /// toggles their enable state as hosts become active or inactive.
        /// </summary>
        private readonly Dictionary<int, DawHostSelectionSwitchFunction> m_dawHostSwitchFunctions = new Dictionary<int, DawHostSelectionSwitchFunction>();
        /// <summary>
        /// Holds the selected host number. Its ID is the selector for every forwarding function
        /// built by MakeSelectedDawHostForwardingFunction.
        /// </summary>
        private readonly SelectedDawHostRegularFunction m_selectedDawHostRegularFunction = new SelectedDawHostRegularFunction("CurrentSelectedDawHostNumber", AssignerRegularity.AppInstance1, 0, 0, 1, AssignerRegularityHelper.Max(AssignerRegularity.PluginMain));
        /// <summary>
        /// Stores the last active host list received. It starts empty so that the first non-empty
        /// list triggers an initial selection.
        /// </summary>
        private IReadOnlyList<int> m_currentActiveDawHostRegulars = new List<int>();


        /// <summary>
        /// Forwarding functions are built before the switch functions and the listener. The
        /// DisplayChanged handler is attached before the control is bound to the active-host list
        /// function, so it is in place when values start arriving.
        /// </summary>
        public void Init()
        {
            AddTerminalCommands();
            CreateFunctionForwardingAssignerFunctions();
            foreach (int regular in ControlRoomConstants.PluginDawHostRegulars)
            {
                m_dawHostSwitchFunctions[regular] = new DawHostSelectionSwitchFunction(new FunctionId("PluginDawHostSelect", AssignerRegularity.PluginMain, regular), m_selectedDawHostRegularFunction);   
            }

            AutoEventAssignerControl validHostRegularsControlCtrl = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic);
            validHostRegularsControlCtrl.DisplayChanged += ValidHostRegularsControlCtrlOnDisplayChanged;
            Assigner.TheAssigner.AssignById(validHostRegularsControlCtrl, new FunctionId("ActivePluginDawHostRegulars", AssignerRegularity.AppInstance1));
            var dawHostSelectionVersionStatusAggregator = new PluginVersionStatusAggregator();
        }

        /// <summary>
        /// Each call builds one forwarding function. Slot list and slot manipulation targets come
        /// from the manager's store for each plugin type. Most of the rest forward to per-host
        /// PluginMain IDs of the same name; for example, SelectedPlugin.ChannelStrip forwards to
        /// SelectedPlugin.ChannelStrip of the selected host.
        /// </summary>
        private void CreateFunctionForwardingAssignerFunctions()
        {
            foreach (HostedPluginType hostedPluginType in HostedPluginTypeEx.ValidHostedPluginTypes)
            {
                MakeSelectedDawHostForwardingFunction($"CurrentDawHostRegularAndRegularityList.{hostedPluginType}",
                    PerDawHostPluginInfoManager.TheInstance.ManagerStore.GetSlotListFunctionIdsForPlugin(hostedPluginType).ToArray());

                MakeSelectedDawHostForwardingFunction($"CurrentDawHostSlotManipulation.{hostedPluginType}",
                    PerDawHostPluginInfoManager.TheInstance.ManagerStore.GetSlotManipulatorFunctionIdsForPlugin(hostedPluginType).ToArray());

                
                MakeSelectedDawHostForwardingFunction($"SelectedPlugin.{hostedPluginType}", 
                    GetSelectedPluginFunctionIds($"SelectedPlugin.{hostedPluginType}").ToArray());
            }

            {
                MakeSelectedDawHostForwardingFunction($"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}", 
                    GetSelectedPluginFunctionIds($"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}").ToArray());    

                MakeSelectedDawHostForwardingFunction($"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}.Index", 
                    GetSelectedPluginFunctionIds($"Uf1TileSelectedPlugin.{HostedPluginType.ChannelStrip}.Index").ToArray());    
            }

            // Builds one forwarding function per expected plugin regularity, targeting the
            // per-host status functions that PluginVersionChecker creates under the same name.
            foreach (AssignerRegularity pluginRegularity in HostedPluginTypeEx.GetAllExpectedRegularities())
            {
                MakeSelectedDawHostForwardingFunction($"PluginVersionStatus.{pluginRegularity}", 
                    GetPluginVersionFunctionIds(pluginRegularity).ToArray());
            }

            MakeSelectedDawHostForwardingFunction("CurrentDawHostChannelStripsSoloClear", 
                GetSoloClearFunctionIdsForChannelStripPlugin().ToArray());

            MakeSelectedDawHostForwardingFunction("CurrentDawHostInvalidPluginMixWarningText",
                GetHostInvalidPluginMixWarningTextFunctionIds().ToArray());

            MakeSelectedDawHostForwardingFunction("CurrentDawHostCurrentPluginsSupportVst3Extensions",
                GetCurrentPluginsSupportVst3ExtensionsFunctionIds().ToArray());
        }
        
        /// <summary>
        /// Runs when the active host list changes. Going from [] to [2, 3] enables host 2's switch
        /// and selects 2, then enables 2 and 3 and disables the rest. Going from [2, 3] to []
        /// selects 1 and disables every switch. Between two non-empty lists the selection is not
        /// changed here; the new list is only passed on through UpdateActiveDawHostRegulars. Values
        /// that are not int lists are ignored.
        /// </summary>
        private void ValidHostRegularsControlCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            IntListValueEventArgs detailEArgs = e as IntListValueEventArgs;
            if (detailEArgs != null)
            {
                if (m_currentActiveDawHostRegulars.Count == 0 && detailEArgs.IntListValue.Count > 0)
                {
                    int firstHostNum = detailEArgs.IntListValue[0];
                    m_dawHostSwitchFunctions[firstHostNum].SetFunctionEnableState(true);
                    m_selectedDawHostRegularFunction.SendValue(firstHostNum);
                }
                else if (m_currentActiveDawHostRegulars.Count > 0 && detailEArgs.IntListValue.Count == 0)
                {
                    m_selectedDawHostRegularFunction.SendValue(1);   
                }

                m_currentActiveDawHostRegulars = detailEArgs.IntListValue;
                foreach (int hostRegular in m_dawHostSwitchFunctions.Keys)
                {
                    m_dawHostSwitchFunctions[hostRegular].SetFunctionEnableState(detailEArgs.IntListValue.Contains(hostRegular));
                }

                m_selectedDawHostRegularFunction.UpdateActiveDawHostRegulars(m_currentActiveDawHostRegulars);
            }
        }

        /// <summary>
        /// Converts the 1-based selected host number to a 0-based index into a forwarding
        /// function's target array, so 2 gives 1. A value below 1 gives a negative result, which is
        /// logged and mapped to 0, the first target.
        /// </summary>
        private static int IntValueEventArgsToIndex(IntValueEventArgs args)
        {
            int curHostNumber = args.IntValue - 1;
            if (curHostNumber < 0)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"Bad selection function ID index {curHostNumber}");
                return 0;
            }
            return curHostNumber;
        }

        /// <summary>
        /// funcName becomes the AppInstance1 name of the new function. The selected-host value,
        /// mapped through IntValueEventArgsToIndex, picks an element of functionArray, so the array
        /// has to be ordered by host position.
        /// </summary>
        public FunctionForwardingAssignerFunction<IntValueEventArgs> MakeSelectedDawHostForwardingFunction(string funcName, FunctionId[] functionArray)
        {
            return new FunctionForwardingAssignerFunction<IntValueEventArgs>(new FunctionId(funcName, AssignerRegularity.AppInstance1), SelectedDawHostFnId, AssignerFunctionLocation.AfterFunctionDisplay, IntValueEventArgsToIndex, AssignerFunctionLocation.AfterFunctionDisplay, functionArray);
        }

        /// <summary>
        /// Every ID generator in this class yields one PluginMain ID per host regular, in the order
        /// of ControlRoomConstants.PluginDawHostRegulars, with the host regular as the instance.
        /// That order is what the selected-host index walks.
        /// </summary>
        private IEnumerable<FunctionId> GetSoloClearFunctionIdsForChannelStripPlugin()
        {
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                // want to use the same function ID as the per-plugin SoloClear function so the UI can just look at the Current a function directly
                FunctionId fnId = new FunctionId("SoloClear", AssignerRegularity.PluginMain, hostRegular);
                yield return fnId;
            }
        }
        
        private IEnumerable<FunctionId> GetCurrentPluginsSupportVst3ExtensionsFunctionIds()
        {
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                yield return new FunctionId("CurrentPluginsSupportVst3Extensions", AssignerRegularity.PluginMain, hostRegular);
            }
        }

        private IEnumerable<FunctionId> GetHostInvalidPluginMixWarningTextFunctionIds()
        {
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                yield return new FunctionId("HostInvalidPluginMixWarningText", AssignerRegularity.PluginMain, hostRegular);
            }
        }

        private IEnumerable<FunctionId> GetSelectedPluginFunctionIds(string selFuncName)
        {
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                yield return new FunctionId(selFuncName, AssignerRegularity.PluginMain, hostRegular);
            }
        }

        private IEnumerable<FunctionId> GetPluginVersionFunctionIds(AssignerRegularity pluginRegularity)
        {
            foreach (int hostRegular in ControlRoomConstants.PluginDawHostRegulars)
            {
                yield return new FunctionId($"PluginVersionStatus.{pluginRegularity}", AssignerRegularity.PluginMain, hostRegular);
            }
        }

        private void AddTerminalCommands()
        {
            Singleton<Interp>.Instance.FindOrAddLevel("PluginDawHosts", "Plugin DAW host selection").AddCmd(new Cmd("SetHost", "Set the current selected DAW host number", SetCmd, new MandatoryArgument("HostNum", "DAW host number")));
        }

        /// <summary>
        /// Accepts only host numbers 1 to 3 and rejects others with a message. When the argument
        /// cannot be read as an integer, nothing happens.
        /// </summary>
        private void SetCmd(UserArgumentValues args)
        {
            if (args.GetInt32ValueForArgument("HostNum", out int hostNum))
            {
                if ((hostNum > 0) && (hostNum <= 3))
                {
                    Console.WriteLine($"Setting host number to {hostNum}");
                    m_selectedDawHostRegularFunction.SendValue(hostNum);   
                }
                else
                {
                    Console.WriteLine("DAW host out of range.");
                }
            }
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(PluginDawHostSelection));
    }
}
