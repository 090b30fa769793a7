/*
 * Builds the root view model, which owns six page view models and registers each as a child under
 * its property name. The constructor creates the pages, so they exist before Load runs. Load then
 * builds one per-console scope rooted at "DataRoot" and hands each page that scope extended by the
 * page's own name. Each page uses its scope to build the identifiers of its controls. When the GUI
 * connection is lost, OnGuiConnectionLost leaves the remote view.
 */
using System.Linq;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.ViewModels.HomePage;
using PRIRORA.ControlRoomCore.ViewModels.UfPages;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels
{
    public class ControlRoomViewModel : LgxViewModel.LgxViewModel
    {
        public HomePageViewModel HomePage { get; }

        public ControlSetupPage.ControlSetupPageViewModel ControlSetupPage { get; }

        public UfPageViewModel NucleusXPage { get; }
        public UfPageViewModel Uf1Page { get; }

        public PluginMixer.PluginMixerViewModel PluginMixer { get; }

        public PRIRORA12.Prirora12PageViewModel Prirora12Page { get; }

        public ControlRoomViewModel()
        {
            AddChildViewModel(HomePage = new HomePageViewModel(), nameof(HomePage));
            AddChildViewModel(ControlSetupPage = new ControlSetupPage.ControlSetupPageViewModel(), nameof(ControlSetupPage));

            // Both UF pages get the same third argument: the sum of every value in
            // MidiCcControlTypeAndQuantitiesDict, so values of 4 and 8 would give 12. The pages
            // differ only in their first two integers and their first two regularities.
            AddChildViewModel(NucleusXPage = new UfPageViewModel(3, 0, MidiCcInformation.MidiCcControlTypeAndQuantitiesDict.Values.Sum(), 8, AssignerRegularity.PerUf8Layer, AssignerRegularity.PerNucleusXTile, AssignerRegularity.PerSoftKey), nameof(NucleusXPage));
            AddChildViewModel(Uf1Page = new UfPageViewModel(0, 6, MidiCcInformation.MidiCcControlTypeAndQuantitiesDict.Values.Sum(), 8, AssignerRegularity.UfLayer, AssignerRegularity.PerUf1Tile, AssignerRegularity.PerSoftKey), nameof(Uf1Page));
            AddChildViewModel(PluginMixer = new PluginMixer.PluginMixerViewModel(), nameof(PluginMixer));
            AddChildViewModel(Prirora12Page = new PRIRORA12.Prirora12PageViewModel(), nameof(Prirora12Page));
        }

        public override void Load()
        {
            base.Load();

            // The builder starts with no parent, at per-console regularity. The result of
            // AppendName is assigned back, so the pages below extend the "DataRoot" scope, not the
            // bare one.
            var scope = new AssignerLib.Helpers.ControlIdBuilder(null, AssignerRegularity.PerConsole);
            scope = scope.AppendName("DataRoot");

            // Each page's scope name comes from nameof, so renaming a page property also changes
            // the identifiers its controls are built under.
            HomePage.LoadInScope(scope.AppendName(nameof(HomePage)));
            ControlSetupPage.LoadInScope(scope.AppendName(nameof(ControlSetupPage)));

            NucleusXPage.LoadInScope(scope.AppendName(nameof(NucleusXPage)));
            Uf1Page.LoadInScope(scope.AppendName(nameof(Uf1Page)));

            PluginMixer.LoadInScope(scope.AppendName(nameof(PluginMixer)));

            Prirora12Page.LoadInScope(scope.AppendName(nameof(Prirora12Page)));
        }

        /// <summary>
        /// Has the (object, EventArgs) shape so it can be subscribed as an event handler; sender
        /// and e are not read.
        /// </summary>
        public void OnGuiConnectionLost(object sender, System.EventArgs e)
        {
            // Eject from remote view if the GUI connection is lost
            DisconnectRemoteView();
        }
    }
}
