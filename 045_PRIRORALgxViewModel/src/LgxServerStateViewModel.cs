/*
 * Combines a local and a parent input validity into InputValidity and passes it down the view
 * model tree. InputValidity is Valid only when both inputs are Valid, and it is recomputed
 * whenever either input changes. When a child of this kind is added, its parent input is linked to
 * this instance's combined value. A change to InputValidity also writes the value into the
 * matching children returned by GetViewModelsOfType.
 */
using System;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.LgxViewModel
{
	public abstract class LgxServerStateViewModel : LgxViewModel
	{
		protected LgxServerStateViewModel()
		{
			// All three properties start as Valid, so a new instance counts as valid until told
			// otherwise.
			AddProperty(InputValidity = new LgxProperty<InputValidity>(), nameof(InputValidity));
			AddProperty(LocalInputValidity = new LgxProperty<InputValidity>(), nameof(LocalInputValidity));
			AddProperty(ParentInputValidity = new LgxProperty<InputValidity>(), nameof(ParentInputValidity));

			InputValidity.SetValue(PRIRORA.NetworkTypes.InputValidity.Valid, true);
			LocalInputValidity.SetValue(PRIRORA.NetworkTypes.InputValidity.Valid, true);
			ParentInputValidity.SetValue(PRIRORA.NetworkTypes.InputValidity.Valid, true);

			InputValidity.PropertyChanged += InputValidityOnPropertyChanged;
			LocalInputValidity.PropertyChanged += RefreshInputValidity;
			ParentInputValidity.PropertyChanged += RefreshInputValidity;
		}

		private void InputValidityOnPropertyChanged(object sender, EventArgs eventArgs)
		{
			// GetViewModelsOfType matches children by exact runtime type.
			foreach (var viewModel in GetViewModelsOfType(typeof(LgxServerStateViewModel)))
			{
				if (viewModel is LgxServerStateViewModel serverStateViewModel)
				{
					serverStateViewModel.ParentInputValidity.SetValue(InputValidity.GetValue(), true);
				}
			}
		}

		public LgxProperty<InputValidity> InputValidity { get; }
		public LgxProperty<InputValidity> LocalInputValidity { get; }
		public LgxProperty<InputValidity> ParentInputValidity { get; set; }

		private void RefreshInputValidity(object sender, EventArgs eventArgs)
		{
			// For example, Local Valid with Parent Invalid gives Invalid; Valid is produced only
			// when both inputs are Valid.
			InputValidity.SetValue(
				LocalInputValidity.GetValue() == PRIRORA.NetworkTypes.InputValidity.Valid  && ParentInputValidity.GetValue() == PRIRORA.NetworkTypes.InputValidity.Valid ? PRIRORA.NetworkTypes.InputValidity.Valid : PRIRORA.NetworkTypes.InputValidity.Invalid, true);
		}

		/// <summary>
		/// Sealed, so derived classes cannot bypass the linking of child validity.
		/// </summary>
		protected sealed override void AddedChild(LgxViewModel child)
		{
			base.AddedChild(child);
			if (child is LgxServerStateViewModel stateViewModel)
			{
				// The child's parent property is replaced by this instance's combined property, so
				// the child reads it directly. The handlers the child subscribed in its
				// constructor stay on its original property, so the child also recomputes from this one.
				stateViewModel.ParentInputValidity = InputValidity;
				stateViewModel.ParentInputValidity.PropertyChanged += stateViewModel.RefreshInputValidity;
				// Recomputes at once so the child reflects this instance's current state without
				// waiting for a change.
				stateViewModel.RefreshInputValidity(this, EventArgs.Empty);
			}
		}
	}
}
