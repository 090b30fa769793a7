/*
 * Keeps one plugin's registries of assigner functions and assigner control resources, keyed by
 * FunctionId and ControlId and all guarded by a single lock. The constructor claims a Regular
 * number for the pool's Regularity from a counter shared by every pool. Most find-or-register
 * methods return an existing entry when its ID and exact type match, create and store one when the
 * ID is free, and return null on a Regularity or type mismatch. A remote connection is attached
 * once through SetPluginRemoteConnection and handed to audio parameter functions; when it closes,
 * those functions are detached and control resources are told the connection was lost, while the
 * registries themselves are kept.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Plugin.Controls;
using PRIRORA.ControlRoomCore.Plugin.Functions;
using PRIRORA.ControlRoomCore.Plugin.Protobuf;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.LgxViewModel;
using PRIRORA.PropertyNotification;
using System;
using System.Collections.Generic;
using PRIRORA.DrameTia;

namespace PRIRORA.ControlRoomCore.Plugin.PluginManagement
{
	public class PluginAssignerResourcePool
	{
		/// <summary>
		/// The Regular comes from RegularCounter, so pools built for the same Regularity get 1, 2,
		/// 3 and so on in creation order. Lgx control IDs are then built under the prefix
		/// "PluginControls.{Regularity}" with that Regularity and Regular.
		/// </summary>
		public PluginAssignerResourcePool(AssignerRegularity pluginAssignerRegularity)
		{
			RegularAndRegularityForPool = new RegularAndRegularity(pluginAssignerRegularity,
				RegularCounter.NextAvailablePluginRegular(pluginAssignerRegularity));
			m_lgxVmControlIdBuilder = new ControlIdBuilder($"PluginControls.{Regularity}", Regularity, Regular);
		}

        public int Regular => RegularAndRegularityForPool.Regular;

		public AssignerRegularity Regularity => RegularAndRegularityForPool.Regularity;

		/// <summary>
		/// Null until SetPluginRemoteConnection succeeds, and set back to null when the connection
		/// raises ConnectionClosing.
		/// </summary>
		public PluginRemoteConnection Connection { get; private set; }

		public RegularAndRegularity RegularAndRegularityForPool { get; }

		/// <summary>
		/// Returns null without touching the registry while no connection is set. Audio parameter
		/// functions live in their own dictionary and, unlike the other function methods, get no
		/// Regularity check here. newFunctionCreated is true only when the builder returned a
		/// function and it was added.
		/// </summary>
		public AudioParameterAssignerFunction FindOrCreateAndRegisterAudioParameterAssignerFunction(FunctionId functionId,
			PluginAssignerFunctionType type, out bool newFunctionCreated)
		{
			newFunctionCreated = false;
			lock (m_lock)
			{
				if (Connection == null)
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FindOrRegisterAudioParameterAssignerFunction called with no valid connection!");
					return null;
				}

				if (!m_allAudioParameterAssignerFunctions.TryGetValue(functionId, out var function))
				{
					function = PluginAudioParameterAssignerFunctionBuilder.Instance.CreateFunction(type, functionId);
					if (function != null)
					{
						s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrRegisterAudioParameterAssignerFunction Adding function type {function.GetType()} with ID \"{function.Id}\" for plugin function type {type}");
						newFunctionCreated = true;
						m_allAudioParameterAssignerFunctions.Add(functionId, function);
					}
				}

				// The current connection is pushed on every call, to found and new functions
				// alike, so functions detached by OnConnectionClosing are reattached the next time
				// they are requested after a reconnect.
				function?.SetPluginRemoteConnection(Connection);
				return function;
			}
		}

		/// <summary>
		/// When the function already exists, initialValue is sent to its displays instead of being
		/// used to construct it.
		/// </summary>
		public ReadonlyIntAssignerFunction FindOrRegisterReadonlyIntAssignerFunction(FunctionId functionId, int initialValue)
		{
			lock (m_lock)
			{
				IntValueEventArgs initVal = new IntValueEventArgs(initialValue);
				return FindOrRegisterFunction<ReadonlyIntAssignerFunction>(functionId, initVal, () =>
					new ReadonlyIntAssignerFunction(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, initialValue));
			}
		}

		public DisplayIntAssignerFunction FindOrRegisterDisplayIntAssignerFunction(FunctionId functionId, int initialValue)
		{
			lock (m_lock)
			{
				IntValueEventArgs initVal = new IntValueEventArgs(initialValue);
				return FindOrRegisterFunction<DisplayIntAssignerFunction>(functionId, initVal,
					() => new DisplayIntAssignerFunction(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, initVal));
			}
		}

		/// <summary>
		/// The ControlId is built from the pool's builder extended by pathExtension plus
		/// controlName. A free ID gets a new switch-LED view model, registered under a VmPath of
		/// the ID's name and built with the same builder and name. An existing switch-LED entry
		/// returns its ControlId; an entry of any other kind is traced and yields null.
		/// </summary>
		public ControlId RegisterLgxSwitchLedAssignerControlViewModel(string pathExtension, string controlName)
		{
			ControlId retval = null;
			lock (m_lock)
			{
				ControlIdBuilder newIdBuilder = m_lgxVmControlIdBuilder.AppendName(pathExtension);
				ControlId newControlId = newIdBuilder.ToControlId(controlName);
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrRegisterLgxSwitchLedAssignerControlViewModel called with {newControlId}");
				if (!m_allAssignerControlResources.TryGetValue(newControlId, out var idResource))
				{
					LgxSwitchLedAssignerControlViewModel vm = new LgxSwitchLedAssignerControlViewModel();
					vm.RegisterElements(new VmPath(newControlId.Name));
					vm.BuildAssignerControl(newIdBuilder, controlName);

					idResource = new LgxVmAssignerControlIdResource(vm);
					retval = idResource.Id;
					// The entry is stored under the resource's Id, which comes from the view
					// model's own ControlId.
					m_allAssignerControlResources.Add(idResource.Id, idResource);
				}
				else if (idResource is LgxVmAssignerControlIdResource lgxVmResource && lgxVmResource.Vm is LgxSwitchLedAssignerControlViewModel lgxLedVm)
				{
					retval = lgxLedVm.ControlId;
				}
				else
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindOrRegisterLgxSwitchLedAssignerControlViewModel: The ID {newControlId} is already used by {idResource}!");
				}
			}
			return retval;
		}

		/// <summary>
		/// Same flow as RegisterLgxSwitchLedAssignerControlViewModel, but only an int view model is
		/// accepted as an existing entry.
		/// </summary>
		public ControlId RegisterLgxIntAssignerControlViewModel(string pathExtension, string controlName)
		{
			ControlId retval = null;
			lock (m_lock)
			{
				ControlIdBuilder newIdBuilder = m_lgxVmControlIdBuilder.AppendName(pathExtension);
				ControlId newControlId = newIdBuilder.ToControlId(controlName);
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindOrRegisterLgxIntAssignerControlViewModel called with {newControlId}");
				if (!m_allAssignerControlResources.TryGetValue(newControlId, out var idResource))
				{
					LgxIntAssignerControlViewModel vm = new LgxIntAssignerControlViewModel();
					vm.RegisterElements(new VmPath(newControlId.Name));
					vm.BuildAssignerControl(newIdBuilder, controlName);

					idResource = new LgxVmAssignerControlIdResource(vm);
					retval = idResource.Id;
					m_allAssignerControlResources.Add(idResource.Id, idResource);
				}
				else if (idResource is LgxVmAssignerControlIdResource lgxVmResource && lgxVmResource.Vm is LgxIntAssignerControlViewModel lgxIntVm)
				{
					retval = lgxIntVm.ControlId;
				}
				else
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindOrRegisterLgxIntAssignerControlViewModel: The ID {newControlId} is already used by {idResource}!");
				}
			}
			return retval;
		}

		/// <summary>
		/// Lookup only, nothing is created. A missing ID returns null silently, while an ID held by
		/// another kind of resource is traced and also returns null.
		/// </summary>
		public LgxSwitchLedAssignerControlViewModel FindLgxSwitchLedAssignerControlViewModel(string pathExtension, string controlName)
		{
			LgxSwitchLedAssignerControlViewModel retval = null;
			lock (m_lock)
			{
				ControlIdBuilder newIdBuilder = m_lgxVmControlIdBuilder.AppendName(pathExtension);
				ControlId newControlId = newIdBuilder.ToControlId(controlName);
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"FindLgxSwitchLedAssignerControlViewModel called with {newControlId}");

				if (m_allAssignerControlResources.TryGetValue(newControlId, out var idResource))
				{
					if (idResource is LgxVmAssignerControlIdResource lgxVmResource && lgxVmResource.Vm is LgxSwitchLedAssignerControlViewModel lgxLedVm)
					{
						retval = lgxLedVm;
					}
					else
					{
						s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindLgxSwitchLedAssignerControlViewModel: The ID {newControlId} is already used by {idResource}!");
					}
				}
			}
			return retval;
		}



		/// <summary>
		/// Unlike the Lgx methods, the caller supplies the full ControlId, so its Regularity must
		/// equal the pool's or the result is null.
		/// </summary>
		public ClearableEventAssignerControl FindOrRegisterClearableEventAssignerControl(ControlId controlId)
		{
			ClearableEventAssignerControl retval = null;
			lock (m_lock)
			{
				if (controlId.Regularity == Regularity)
				{
					if (!m_allAssignerControlResources.TryGetValue(controlId, out var idResource))
					{
						ClearableEventAssignerControl ctrl = new ClearableEventAssignerControl(controlId);
						idResource = new ClearableEventAssignerControlIdResource(ctrl);
						m_allAssignerControlResources.Add(idResource.Id, idResource);
						retval = ctrl;
					}
					else if (idResource is ClearableEventAssignerControlIdResource eventResource)
					{
						retval = eventResource.Ctrl;
					}
					else
					{
						s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindOrRegisterClearableEventAssignerControl: The ID {controlId} is already used by {idResource}!");
					}
				}
				else
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindOrRegisterClearableEventAssignerControl: control ID regularity ({controlId.Regularity}) does not match that of plugin ({Regularity})");
				}
			}
			return retval;
		}

		/// <summary>
		/// Finding an existing function also resends Off to its displays, because initVal is passed
		/// on to FindAlreadyRegisteredFunction.
		/// </summary>
		public SelectedPluginFunction FindOrRegisterSelectedPluginFunction(FunctionId functionId)
		{
			lock (m_lock)
			{
				LedValueEventArgs initVal = LedValueEventArgs.Off;
				return FindOrRegisterFunction<SelectedPluginFunction>(functionId, initVal, () => new SelectedPluginFunction(functionId, initVal));
			}
		}

		public SelectedDawTrackFunction FindOrRegisterSelectedDawTrackFunction(FunctionId functionId)
		{
			lock (m_lock)
			{
				LedValueEventArgs initVal = LedValueEventArgs.Off;
				return FindOrRegisterFunction<SelectedDawTrackFunction>(functionId, initVal, () => new SelectedDawTrackFunction(functionId, initVal));
			}
		}

		public ReadonlyLedAssignerFunction FindOrRegisterReadonlyLedAssignerFunction(FunctionId functionId)
		{
			lock (m_lock)
			{
				LedValueEventArgs initVal = LedValueEventArgs.Off;
				return FindOrRegisterFunction<ReadonlyLedAssignerFunction>(functionId, initVal, () => new ReadonlyLedAssignerFunction(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, initVal));
			}
		}

		/// <summary>
		/// A new function starts with the empty text value, and an existing one has that value
		/// resent to its displays.
		/// </summary>
		public ReadonlyStringAssignerFunction FindOrRegisterReadonlyStringAssignerFunction(FunctionId functionId)
		{
			lock (m_lock)
			{
				TextValueEventArgs initVal = TextValueEventArgs.EmptyString;
				return FindOrRegisterFunction<ReadonlyStringAssignerFunction>(functionId, initVal, () => new ReadonlyStringAssignerFunction(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, initVal.TxtValue));
			}
		}

		/// <summary>
		/// The caller's initVal is used both to construct a new function and to refresh the
		/// displays of an existing one.
		/// </summary>
		public ReadonlyRegularityRegularAssignerFunction FindOrRegisterReadonlyRegularityRegularAssignerFunction(FunctionId functionId, RegularityRegularValueEventArgs initVal)
		{
			lock (m_lock)
			{
				return FindOrRegisterFunction<ReadonlyRegularityRegularAssignerFunction>(functionId, initVal, () => new ReadonlyRegularityRegularAssignerFunction(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index, initVal));
			}
		}

		/// <summary>
		/// The null initial value means nothing is resent when the function already exists. The
		/// selector's LED value is mapped to 1 when Illuminated and 0 otherwise, and the off and on
		/// function IDs are passed in that order.
		/// </summary>
		public FunctionForwardingAssignerFunction<LedValueEventArgs> FindOrRegisterLedValueFunctionForwardingAssignerFunction(
			FunctionId forwardingFunctionId, FunctionId selectorFunctionId, FunctionId ledOffFunctionId, FunctionId ledOnFunctionId)
		{
			lock (m_lock)
			{
				return FindOrRegisterFunction<FunctionForwardingAssignerFunction<LedValueEventArgs>>(forwardingFunctionId, null,
					() => new FunctionForwardingAssignerFunction<LedValueEventArgs>(
						forwardingFunctionId, selectorFunctionId, AssignerFunctionLocation.DestInternal, curLedValue => curLedValue.LedStatus == LedStatus.Illuminated ? 1 : 0, AssignerFunctionLocation.DestInternal, 
						ledOffFunctionId, ledOnFunctionId));
			}
		}

		/// <summary>
		/// Registered under ledColourTypeFunctionId, not under the colour function's ID.
		/// </summary>
		public ArgbToLedColourTypeAssignerFunction FindOrRegisterArgbToLedColourTypeAssignerFunction(FunctionId colourFunctionId, FunctionId ledColourTypeFunctionId)
		{
			lock (m_lock)
			{
				return FindOrRegisterFunction<ArgbToLedColourTypeAssignerFunction>(ledColourTypeFunctionId, null, () => new ArgbToLedColourTypeAssignerFunction(colourFunctionId, ledColourTypeFunctionId));
			}
		}

		/// <summary>
		/// The adapter's function is stored under textAdapterFuncId and checked as a
		/// ReadonlyStringAssignerFunction; the result is discarded.
		/// </summary>
		public void RegisterPluginDawSendsTextAdapter(FunctionId dawSendOnFuncId, FunctionId textAdapterFuncId)
		{
			lock (m_lock)
			{
				FindOrRegisterFunction<ReadonlyStringAssignerFunction>(textAdapterFuncId, null, () => new PluginDawSendsTextAdapter(dawSendOnFuncId, textAdapterFuncId).PluginDawSendsTextAdapterFunction);
			}
		}

		/// <summary>
		/// The type test is exact, so a subclass of requiredTypeOfFunction does not match. A
		/// mismatch still returns true with function set to null, so FindOrRegisterFunction neither
		/// creates a replacement nor overwrites the stored entry, and the caller receives null.
		/// </summary>
		private bool FindAlreadyRegisteredFunction(FunctionId functionId, Type requiredTypeOfFunction, ValueEventArgs initValue, out AssignerFunction function)
		{
			bool functionFound = m_allAssignerFunctions.TryGetValue(functionId, out function);
			if (functionFound)
			{
				if (function.GetType() == requiredTypeOfFunction)
				{
					if (initValue != null)
					{
						function.SendToDisplays(initValue);
					}
				}
				else
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindAlreadyExistingFunction found a function of id {functionId}, but it's not a {requiredTypeOfFunction}");
					function = null;
				}				
			}
			return functionFound;
		}

		/// <summary>
		/// A function whose own Id differs from functionId is only traced; it is still stored under
		/// functionId. Any exception from the factory or from Add is rethrown unchanged.
		/// </summary>
		private AssignerFunction CreateAndRegisterNewFunction(FunctionId functionId, Func<AssignerFunction> creationFunc)
		{
			try
			{
				AssignerFunction function = creationFunc.Invoke();
				if (!function.Id.Equals(functionId))
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"CreateAndRegisterNewFunction bad function ID {functionId} for adding.");
				}
				m_allAssignerFunctions.Add(functionId, function);

				return function;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Takes no lock itself; every public caller holds m_lock around it. The final 'as' cast
		/// gives null if the stored function is not a TAssignerFunc.
		/// </summary>
		private TAssignerFunc FindOrRegisterFunction<TAssignerFunc>(FunctionId functionId, ValueEventArgs initValue, Func<AssignerFunction> creationFunc) 
			where TAssignerFunc : AssignerFunction
		{
			if (functionId.Regularity == Regularity)
			{
				if (!FindAlreadyRegisteredFunction(functionId, typeof(TAssignerFunc), initValue, out AssignerFunction function))
				{
					function = CreateAndRegisterNewFunction(functionId, creationFunc);
				}

				return function as TAssignerFunc;
			}
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"FindOrRegisterFunction: function ID regularity ({functionId.Regularity}) does not match that of plugin ({Regularity}) when creating func of {typeof(TAssignerFunc)}");
			return default(TAssignerFunc);
		}

		/// <summary>
		/// A connection is accepted only once. A null argument, or a call while one is already set,
		/// is traced and ignored. Audio functions registered earlier receive the new connection
		/// only when next requested through FindOrCreateAndRegisterAudioParameterAssignerFunction.
		/// </summary>
		public void SetPluginRemoteConnection(PluginRemoteConnection connection)
		{
			lock (m_lock)
			{
				if (connection == null)
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetPluginRemoteConnection called with null arg!");
				}
				else if (Connection != null)
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetPluginRemoteConnection called, but there's already a connection set!");
				}
				else
				{
					Connection = connection;
					Connection.ConnectionClosing += OnConnectionClosing;
				}
			}
		}

		/// <summary>
		/// Unsubscribing and clearing Connection lets a later SetPluginRemoteConnection attach a
		/// new connection. The registries are kept, so the same IDs resolve to the same objects
		/// afterwards.
		/// </summary>
		private void OnConnectionClosing(object sender, EventArgs e)
		{
			lock (m_lock)
			{
				Connection.ConnectionClosing -= OnConnectionClosing;
				Connection = null;
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"Disconnecting {m_allAudioParameterAssignerFunctions.Count} for {this}");
				foreach (AudioParameterAssignerFunction audioFunction in m_allAudioParameterAssignerFunctions.Values)
				{
					audioFunction.SetPluginRemoteConnection(null);
				}
				foreach (AssignerControlIdResource allAssignerControlResource in m_allAssignerControlResources.Values)
				{
					// Clearable event resources reassign their control to NoFunctionId and drop
					// its handlers; Lgx view-model resources use the empty base method.
					allAssignerControlResource.OnConnectionLost();
				}
			}
		}

		/// <summary>
		/// Used in the verbose trace of OnConnectionClosing to name the pool.
		/// </summary>
		public override string ToString() => $"Regularity {Regularity} Regular {Regular}";

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PluginAssignerResource", System.Diagnostics.SourceLevels.Information);

		private readonly ControlIdBuilder m_lgxVmControlIdBuilder;
		/// <summary>
		/// Guards Connection and all three dictionaries.
		/// </summary>
		private readonly object m_lock = new object();
		/// <summary>
		/// Filled only by FindOrCreateAndRegisterAudioParameterAssignerFunction and walked on
		/// connection closing to detach each function.
		/// </summary>
		private readonly Dictionary<FunctionId, AudioParameterAssignerFunction> m_allAudioParameterAssignerFunctions = new Dictionary<FunctionId, AudioParameterAssignerFunction>();
		/// <summary>
		/// Holds every function made through FindOrRegisterFunction, keyed by the requested
		/// FunctionId.
		/// </summary>
		private readonly Dictionary<FunctionId, AssignerFunction> m_allAssignerFunctions = new Dictionary<FunctionId, AssignerFunction>();
		/// <summary>
		/// Shared by Lgx view-model and clearable event resources, so one ControlId can belong to
		/// only one of them.
		/// </summary>
		private readonly Dictionary<ControlId, AssignerControlIdResource> m_allAssignerControlResources = new Dictionary<ControlId, AssignerControlIdResource>();

        /// <summary>
        /// Pairs a ControlId with whatever owns it; OnConnectionLost does nothing unless
        /// overridden.
        /// </summary>
        private abstract class AssignerControlIdResource
        {
            protected AssignerControlIdResource(ControlId id)
            {
                Id = id;
            }

            public ControlId Id { get; }

            public virtual void OnConnectionLost()
            {
            }

            public override string ToString() => GetType().ToString();
        }

        /// <summary>
        /// Its Id is taken from the view model's ControlId at construction.
        /// </summary>
        private class LgxVmAssignerControlIdResource : AssignerControlIdResource
        {
            public LgxVmAssignerControlIdResource(LgxAssignerControlViewModel vm)
                : base(vm.ControlId)
            {
                Vm = vm;
            }

            public LgxAssignerControlViewModel Vm { get; }

            /// <summary>
            /// Adds the view model's type so the "already used by" error traces show what holds the
            /// ID.
            /// </summary>
            public override string ToString() => $"{base.ToString()} {Vm.GetType()?.ToString()}";
        }

        private class ClearableEventAssignerControlIdResource : AssignerControlIdResource
        {
            public ClearableEventAssignerControlIdResource(ClearableEventAssignerControl ctrl)
                : base(ctrl.Id)
            {
                Ctrl = ctrl;
            }

            public ClearableEventAssignerControl Ctrl { get; }

            /// <summary>
            /// The control is first reassigned to NoFunctionId and only then has its event handlers
            /// cleared.
            /// </summary>
            public override void OnConnectionLost()
            {
                Assigner.TheAssigner.AssignById(Id, CommonFunctionIds.NoFunctionId);
                Ctrl.ClearAllEventHandlers();
            }
        }

        /// <summary>
        /// Static, so counts are shared by every pool in the process and numbers are never handed
        /// back.
        /// </summary>
        private static class RegularCounter
        {
            private static readonly Dictionary<AssignerRegularity, int> s_regularCountForRegularity = new Dictionary<AssignerRegularity, int>();

            /// <summary>
            /// The first call for a Regularity returns 1. Exceeding Max() is only traced: with
            /// Max() at 3, the fourth pool still receives 4.
            /// </summary>
            public static int NextAvailablePluginRegular(AssignerRegularity pluginAssignerRegularity)
            {
                if (!s_regularCountForRegularity.ContainsKey(pluginAssignerRegularity))
                {
                    s_regularCountForRegularity[pluginAssignerRegularity] = 0;
                }

                int retval = ++s_regularCountForRegularity[pluginAssignerRegularity];
                if (retval > pluginAssignerRegularity.Max())
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "The max regular for plugin regularity {0} has been exceeded!", pluginAssignerRegularity);
                }

                return retval;
            }
        }
    }
}
