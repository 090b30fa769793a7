/*
 * Builds a pair of child assigner controls for each per-controlled-DAW regular: a select switch
 * with LED and a host-name string. The constructor creates and registers each pair under names
 * suffixed with the regular, and keys the pair by that regular in a dictionary. LoadInScope must
 * then be called to build each control's id in a sub-scope carrying that regular. Only the
 * switches are handed out through GetLgxAssignerControlViewModels.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using AssignerRegularityHelper = PRIRORA.NetworkTypes.AssignerRegularityHelper;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class SelectControlledDawViewModels : LgxViewModel.LgxViewModel
    {
        private const string SwitchControlName = "SelectPerControlledDaw";
        private const string HostStringControlName = "HostNamePerControlledDaw";

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("SelectControlledDawViewModels", SourceLevels.Information);

        /// <summary>
        /// Filled once in the constructor; Add throws if AllRegulars yields the same regular twice.
        /// </summary>
        private readonly
            Dictionary<int, SwitchAndName>
            m_selectSwitchAndNameViewModelsByRegular;

        public SelectControlledDawViewModels()
        {
            m_selectSwitchAndNameViewModelsByRegular = new Dictionary<int, SwitchAndName>();
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerControlledDaw))
            {
                var selectSwitchViewModel = new LgxSwitchLedAssignerControlViewModel();
                var selectSwitchNameViewModel = new LgxStringAssignerControlViewModel();

                // For regular 3 the children are named SelectPerControlledDaw.3 and
                // HostNamePerControlledDaw.3.
                AddChildViewModel(selectSwitchViewModel, $"{SwitchControlName}.{regular}");
                AddChildViewModel(selectSwitchNameViewModel,$"{HostStringControlName}.{regular}");
                m_selectSwitchAndNameViewModelsByRegular.Add(
                    regular,
                    new SwitchAndName { Switch = selectSwitchViewModel, Name = selectSwitchNameViewModel });

                s_trace.TraceEvent(TraceEventType.Verbose,
                    $"Building view model with identifier '{SwitchControlName}.{regular}'");
            }
        }

        public void LoadInScope(ControlIdBuilder scope)
        {
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.PerControlledDaw))
            {
                // Each control gets a scope that keeps the parent name but carries the
                // per-controlled-DAW regularity and this regular, so the ids differ per regular.
                var subScope = new ControlIdBuilder(scope.Name, AssignerRegularity.PerControlledDaw, regular);
                ((LgxAssignerControlBuilderViewModel) m_selectSwitchAndNameViewModelsByRegular[regular]
                    .Switch)
                    .BuildAssignerControl(subScope, SwitchControlName);
                
                ((LgxAssignerControlBuilderViewModel)m_selectSwitchAndNameViewModelsByRegular[regular]
                    .Name)
                    .BuildAssignerControl(subScope, HostStringControlName);

                s_trace.TraceEvent(
                    TraceEventType.Verbose,
                    $"Loading control: {m_selectSwitchAndNameViewModelsByRegular[regular].Switch.ControlId}");
            }
        }

        public List<LgxAssignerControlViewModel> GetLgxAssignerControlViewModels()
        {
            // Host-name controls are left out, and the order follows the dictionary's enumeration.
            return m_selectSwitchAndNameViewModelsByRegular.Values.Select((ledVm => (LgxAssignerControlViewModel)ledVm.Switch)).ToList();
        }
        
        /// <summary>
        /// Holds the two controls created for one regular.
        /// </summary>
        private class SwitchAndName
        {
            public LgxSwitchLedAssignerControlViewModel Switch { get; set; }
            
            public LgxStringAssignerControlViewModel Name { get; set; }
        }
    }

}
