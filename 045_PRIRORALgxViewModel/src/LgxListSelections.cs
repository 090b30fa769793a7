/*
 * Groups assigner-control child view models for list selections. The radio variant holds one
 * switch LED per option plus a string array of option names. The plain variant pairs the string
 * array with an integer selected option. Each class registers its children under names in the
 * constructor, and LoadInScope binds every child to an assigner control under the same names, so
 * both places must stay in step.
 */
namespace PRIRORA.LgxViewModel
{
    using System.Collections.ObjectModel;
    using AssignerLib.Helpers;
    using NucleusXViewModel;

    /// <summary>
    /// Class to display a ListRadioSelection in MVVM.
    /// </summary>
    public class LgxListRadioSelectionViewModel : LgxViewModel
    {
        public LgxStringArrayAssignerControlViewModel Options { get; }

        /// <summary>
        /// One LED per option, in option order. Entry i is registered as "IsSelected[i]".
        /// </summary>
        public ObservableCollection<LgxSwitchLedAssignerControlViewModel> IsSelected { get; }

        /// <summary>
        /// Creates a new <see cref="LgxListRadioSelectionViewModel"/> instance.
        /// </summary>
        /// <param name="numOptions">The number of list options.</param>
        public LgxListRadioSelectionViewModel(int numOptions)
        {
            IsSelected = new ObservableCollection<LgxSwitchLedAssignerControlViewModel>();

            // A numOptions of zero or less leaves the collection empty.
            for (int i = 0; i < numOptions; i++)
            {
                LgxSwitchLedAssignerControlViewModel isSelectedViewModel = new LgxSwitchLedAssignerControlViewModel();
                IsSelected.Add(isSelectedViewModel);
                AddChildViewModel(isSelectedViewModel, "IsSelected[" + i + "]");
            }

            AddChildViewModel(Options = new LgxStringArrayAssignerControlViewModel(), nameof(Options));

            // The handler does nothing, so this subscription has no effect on state.
            Options.ItemString.PropertyChanged += OptionsOnPropertyChanged;
        }

        private void OptionsOnPropertyChanged(object sender, System.EventArgs eventArgs)
        {
            // We don't need to do anything here.
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            // The loop uses the collection's current Count rather than the constructor's
            // numOptions.
            for (int i = 0; i < IsSelected.Count; i++)
            {
                IsSelected[i].BuildAssignerControl(scope, "IsSelected[" + i + "]");
            }

            Options.BuildAssignerControl(scope, nameof(Options));
        }
    }

    /// <summary>
    /// Class to display a ListSelection in MVVM.
    /// </summary>
    public class LgxListSelectionViewModel : LgxViewModel
    {
        public LgxStringArrayAssignerControlViewModel Options
        {
            get;
        }

        public LgxIntAssignerControlViewModel SelectedOption
        {
            get;
        }

        /// <summary>
        /// Constructor for <see cref="LgxListSelectionViewModel"/>.
        /// </summary>
        public LgxListSelectionViewModel()
        {
            AddChildViewModel(Options = new LgxStringArrayAssignerControlViewModel(), nameof(Options));
            AddChildViewModel(SelectedOption = new LgxIntAssignerControlViewModel(), nameof(SelectedOption));
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            // These literals must match the nameof names used when the children were added.
            Options.BuildAssignerControl(scope, "Options");
            SelectedOption.BuildAssignerControl(scope, "SelectedOption");
        }
    }
}
