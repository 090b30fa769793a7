/*
 * Forms the base of a tree of view models, each holding named properties, named actions and named
 * children. RegisterElements walks the tree and registers every property and action with the
 * NotificationManager singleton under a path extended by each name. UnRegisterElements and Dispose
 * undo this. Children are added through AddChildViewModel, which calls the AddedChild hook, and
 * Load passes down to every child in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.PropertyNotification;
using PRIRORA.LgxProperties;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.LgxViewModel
{
	/// <summary>
	/// Pairs a child view model with the name used to extend the registration path.
	/// </summary>
	internal class NamedViewModel
	{
		internal NamedViewModel(LgxViewModel vm, string name)
		{
			Vm = vm;
			Name = name;
		}

		public LgxViewModel Vm { get; }
		public string Name { get; }
	}

	internal class NamedProperty
	{
		internal NamedProperty(BaseLgxProperty lgxProperty, string name)
		{
			LgxProperty = lgxProperty;
			Name = name;
		}

		public BaseLgxProperty LgxProperty { get; }
		public string Name { get; }
	}

	internal class NamedAction
	{
		internal NamedAction(Action action, string name)
		{
			Action = action;
			Name = name;
		}

		public Action Action { get; }
		public string Name { get; }
	}

	public abstract class LgxViewModel : IDisposable
	{
		private readonly List<NamedViewModel> m_childViewModels;
		private readonly List<NamedProperty> m_properties;
		private readonly List<NamedAction> m_callableFunctions;
		private bool m_disposed;

		protected LgxViewModel()
		{
			m_childViewModels = new List<NamedViewModel>();
			m_properties = new List<NamedProperty>();
			m_callableFunctions = new List<NamedAction>();
		}

		/// <summary>
		/// Must run after the constructors have added their elements. With path P, a property named
		/// InputValue is registered at P.Extend("InputValue"), and each child repeats this at
		/// P.Extend(childName).
		/// </summary>
		public void RegisterElements(VmPath path)
		{
			PathToHere = path;
			foreach (var namedProperty in m_properties)
			{
				Singleton<NotificationManager>.Instance.RegisterProperty(namedProperty.LgxProperty, PathToHere.Extend(namedProperty.Name));
			}
			foreach (var namedProperty in m_callableFunctions)
			{
				Singleton<NotificationManager>.Instance.RegisterMethod(namedProperty.Action, PathToHere.Extend(namedProperty.Name));
			}
			foreach (var childViewModel in m_childViewModels)
			{
				childViewModel.Vm.RegisterElements(PathToHere.Extend(childViewModel.Name));
			}
		}

		/// <summary>
		/// Properties are unregistered by their Id, but methods by the hash of their path, so
		/// PathToHere must already have been set by RegisterElements.
		/// </summary>
		public void UnRegisterElements()
		{
			foreach (var namedProperty in m_properties)
			{
				Singleton<NotificationManager>.Instance.UnregisterProperty(namedProperty.LgxProperty.Id);
			}
			foreach (var namedProperty in m_callableFunctions)
			{
				Singleton<NotificationManager>.Instance.UnregisterMethod(PathToHere.Extend(namedProperty.Name).GetHash());
			}
			foreach (var childViewModel in m_childViewModels)
			{
				childViewModel.Vm.UnRegisterElements();
			}
			ElementsUnRegistered();
		}

		protected virtual void ElementsUnRegistered()
		{
		}

		public VmPath PathToHere { get; private set; }


		public void DisconnectRemoteView()
		{
			foreach (var childViewModel in m_childViewModels)
			{
				childViewModel.Vm.DisconnectRemoteView();
			}
			ViewDisconnected();
		}

		protected virtual void ViewDisconnected()
		{
		}

		/// <summary>
		/// The child is added to the list before AddedChild runs, so overrides of the hook see it
		/// as a child.
		/// </summary>
		protected void AddChildViewModel(LgxViewModel vm, string identifier)
		{
			m_childViewModels.Add(new NamedViewModel(vm, identifier));
			AddedChild(vm);
		}

		protected void AddProperty(BaseLgxProperty lgxProperty, string identifier)
		{
			m_properties.Add(new NamedProperty(lgxProperty, identifier));
		}

		protected void AddAction(Action action, string identifier)
		{
			m_callableFunctions.Add(new NamedAction(action, identifier));
		}

		protected virtual void AddedChild(LgxViewModel child)
		{
		}

		/// <summary>
		/// Exact type equality, so instances of derived types are not included.
		/// </summary>
		protected List<LgxViewModel> GetViewModelsOfType(Type type)
		{
			var list = new List<LgxViewModel>();
			foreach (var viewModelEntry in m_childViewModels)
			{
				if (viewModelEntry.Vm.GetType() == type)
				{
					list.Add(viewModelEntry.Vm);
				}
			}

			return list;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (m_disposed)
			{
				return;
			}

			if (canDisposeManagedResources)
			{
				NamedViewModel[] children;
				// The children are copied and the list is cleared before UnRegisterElements, so
				// the unregister step covers only this object's own properties and actions; each
				// child unregisters in its own Dispose.
				lock (m_childViewModels)
				{
					children = m_childViewModels.ToArray();
					m_childViewModels.Clear();
				}
				UnRegisterElements();
				foreach (var viewModel in children)
				{
					try
					{
						viewModel.Vm.Dispose();
					}
					catch (Exception e)
					{
						Trace.TraceEvent(TraceEventType.Error, 0,"Error disposing of child: {0}", e.Message);
						// Rethrowing stops the remaining children from being disposed and leaves
						// m_disposed false.
						throw;
					}
				}

				m_properties.Clear();
				m_callableFunctions.Clear();
			}
			m_disposed = true;
		}

		protected static SeverityTraceSource Trace { get; } = new SeverityTraceSource("ViewModel");
		protected bool Disposed => m_disposed;

		public virtual void Load()
		{
			LoadChildren();
		}

		private void LoadChildren()
		{
			foreach (var namedChild in m_childViewModels)
			{
				// Children load in the order they were added.
				namedChild.Vm?.Load();
			}
		}
	}
}
