/*
 * Groups the calibration popup's four assigner controls as named child view models: three switch
 * controls and one int control for the selected marking index.
 */
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;

namespace PRIRORA.ControlRoomCore.ViewModels.HomePage
{
    public class UC1CalibrationViewModel : LgxViewModel.LgxViewModel
    {
        private LgxSwitchLedAssignerControlViewModel CalibrationActive { get; }
        private LgxSwitchLedAssignerControlViewModel CalibrationPlus { get; }
        private LgxSwitchLedAssignerControlViewModel CalibrationMinus { get; }
        private LgxIntAssignerControlViewModel SelectedMarkingIndex { get; }

        public UC1CalibrationViewModel()
        {
            AddChildViewModel(CalibrationActive = new LgxSwitchLedAssignerControlViewModel(), "CalibrationActive");
            AddChildViewModel(CalibrationPlus = new LgxSwitchLedAssignerControlViewModel(), "CalibrationPlus");
            AddChildViewModel(CalibrationMinus = new LgxSwitchLedAssignerControlViewModel(), "CalibrationMinus");
            AddChildViewModel(SelectedMarkingIndex = new LgxIntAssignerControlViewModel(), "SelectedMarkingIndex");
        }

        /// <summary>
        /// Must be called after construction with the scope to build each control under.
        /// HomePageViewModel.LoadInScope passes its own scope extended with "CalibrationPopup", so
        /// these four controls are built inside that sub-scope under the same names used for their
        /// child view models.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            CalibrationActive.BuildAssignerControl(scope, "CalibrationActive");
            CalibrationPlus.BuildAssignerControl(scope, "CalibrationPlus");
            CalibrationMinus.BuildAssignerControl(scope, "CalibrationMinus");
            SelectedMarkingIndex.BuildAssignerControl(scope, "SelectedMarkingIndex");
        }
    }
}
