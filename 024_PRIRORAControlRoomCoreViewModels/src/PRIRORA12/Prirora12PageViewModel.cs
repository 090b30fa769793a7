/*
 * Builds the control tree for a PRIRORA12 page and later binds every node of it to control ids.
 * The constructor creates each child and registers it with AddChildViewModel under a name. The
 * children range from single buttons and level controls to the ViewState, UserKeys and Settings
 * panels, four arrays of Prirora12StripViewModel, the master section, the save/load panel and the
 * transport. LoadInScope is then called with a ControlIdBuilder and walks the same children under
 * the same names. Leaf controls get the scope plus their name, while composite children get a
 * scope extended by their name and bind their own members beneath it.
 */
#region

using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.ControlRoomCore.ViewModels.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;

#endregion

namespace PRIRORA.ControlRoomCore.ViewModels.PRIRORA12
{
    /// <summary>
    /// Every child is kept in a get-only property or a readonly array, so LoadInScope can reach
    /// each one that the constructor registered.
    /// </summary>
    public class Prirora12PageViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// Passed to the constructors of both real-valued level controls, DimLevel and AltSpkTrim,
        /// so they are built alike. The value is only handed on here and is not interpreted by this
        /// class.
        /// </summary>
        private const int LevelResolution = 5;

        /// <summary>
        /// Each child is assigned to its property inside the AddChildViewModel argument, so the
        /// property is already set when registration runs. The name is nameof that property, which
        /// is also the name LoadInScope binds it with, so renaming the property keeps registration
        /// and binding in step.
        /// </summary>
        public Prirora12PageViewModel()
        {
            AddChildViewModel(OpenAppOnPRIRORA12Tab = new LgxSwitchLedAssignerControlViewModel(),
                nameof(OpenAppOnPRIRORA12Tab));
            AddChildViewModel(IsPrirora12DspConnected = new LgxBoolAssignerControlViewModel(),
                nameof(IsPrirora12DspConnected));
            AddChildViewModel(IOModeButton = new LgxSwitchLedAssignerControlViewModel(), nameof(IOModeButton));
            AddChildViewModel(ViewState = new Prirora12ViewStateViewModel(), nameof(ViewState));
            AddChildViewModel(UserKeys = new Prirora12UserKeysViewModel(), nameof(UserKeys));
            AddChildViewModel(Settings = new Prirora12SettingsViewModel(), nameof(Settings));
            AddChildViewModel(SoloClearButton = new LgxSwitchLedAssignerControlViewModel(), nameof(SoloClearButton));
            AddChildViewModel(DimButton = new LgxSwitchLedAssignerControlViewModel(), nameof(DimButton));
            AddChildViewModel(CutButton = new LgxSwitchLedAssignerControlViewModel(), nameof(CutButton));
            AddChildViewModel(MonoButton = new LgxSwitchLedAssignerControlViewModel(), nameof(MonoButton));
            AddChildViewModel(PhaseInvertButton = new LgxSwitchLedAssignerControlViewModel(),
                nameof(PhaseInvertButton));
            AddChildViewModel(AltSpkEnableButton = new LgxSwitchLedAssignerControlViewModel(),
                nameof(AltSpkEnableButton));
            AddChildViewModel(AltButton = new LgxSwitchLedAssignerControlViewModel(), nameof(AltButton));
            AddChildViewModel(DimLevel = new LgxRealAssignerControlViewModel(LevelResolution), nameof(DimLevel));
            AddChildViewModel(AltSpkTrim = new LgxRealAssignerControlViewModel(LevelResolution), nameof(AltSpkTrim));
            {
                // The four strip groups reuse these two locals. Each loop sizes its array from
                // NumRegulars() and fills slot ToIndex(number) for every regular in AllRegulars().
                // An array is therefore complete only if those indexes cover 0 to NumRegulars()-1
                // with no gaps.
                AssignerRegularity regularity = AssignerRegularity.PerPrirora12AnalogueInput;
                string regularityName = regularity.ToString();
                m_analogueStrips = new Prirora12StripViewModel[regularity.NumRegulars()];
                foreach (var number in regularity.AllRegulars())
                {
                    // The slot comes from ToIndex rather than from a loop counter, so the array
                    // order follows the regularity's own mapping of regular numbers to indexes.
                    var index = regularity.ToIndex(number);
                    m_analogueStrips[index] = new Prirora12StripViewModel();
                    // Child name is the regularity name plus the array index, for example
                    // "PerPrirora12TalkbackChan[0]". LoadAllInScope builds the same text from the loop index, so
                    // both sides must keep using the index rather than the regular number.
                    AddChildViewModel(m_analogueStrips[index], $"{regularityName}[{index}]");
                }

                // Talkback strips are built after analogue strips but before digital strips.
                // LoadInScope binds them in the same order, not in field declaration order.
                regularity = AssignerRegularity.PerPrirora12TalkbackChan;
                regularityName = regularity.ToString();
                m_talkbackStrips = new Prirora12StripViewModel[regularity.NumRegulars()];
                foreach (var number in regularity.AllRegulars())
                {
                    var index = regularity.ToIndex(number);
                    m_talkbackStrips[index] = new Prirora12StripViewModel();
                    AddChildViewModel(m_talkbackStrips[index], $"{regularityName}[{index}]");
                }

                regularity = AssignerRegularity.PerPrirora12DigitalInput;
                regularityName = regularity.ToString();
                m_digitalStrips = new Prirora12StripViewModel[regularity.NumRegulars()];
                foreach (var number in regularity.AllRegulars())
                {
                    var index = regularity.ToIndex(number);
                    m_digitalStrips[index] = new Prirora12StripViewModel();
                    AddChildViewModel(m_digitalStrips[index], $"{regularityName}[{index}]");
                }

                regularity = AssignerRegularity.PerPrirora12PlaybackReturn;
                regularityName = regularity.ToString();
                m_playbackReturnStrips = new Prirora12StripViewModel[regularity.NumRegulars()];
                foreach (var number in regularity.AllRegulars())
                {
                    var index = regularity.ToIndex(number);
                    m_playbackReturnStrips[index] = new Prirora12StripViewModel();
                    AddChildViewModel(m_playbackReturnStrips[index], $"{regularityName}[{index}]");
                }

                // MasterSection, SaveLoad and Transport are composite children that LoadInScope
                // binds through scope.AppendName. The two Show switches that follow are leaf
                // controls bound directly against the page scope.
                AddChildViewModel(MasterSection = new Prirora12MasterSectionViewModel(), nameof(MasterSection));
                AddChildViewModel(SaveLoad = new SaveLoadPanel(), nameof(SaveLoad));
                AddChildViewModel(Transport = new TransportViewModel(), nameof(Transport));
                AddChildViewModel(ShowTransportBar = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowTransportBar));
                AddChildViewModel(ShowPageOptions = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowPageOptions));
            }
        }

        /// <summary>
        /// The strips are held per group and indexed by regularity index. The arrays are readonly,
        /// so the ones filled in the constructor are the same ones that LoadAllInScope later walks.
        /// </summary>
        private readonly Prirora12StripViewModel[] m_analogueStrips;
        private readonly Prirora12StripViewModel[] m_digitalStrips;
        private readonly Prirora12StripViewModel[] m_talkbackStrips;
        private readonly Prirora12StripViewModel[] m_playbackReturnStrips;

        /// <summary>
        /// Private children can only be reached inside this class, where LoadInScope is their one
        /// reader. The public ones, IsPrirora12DspConnected, IOModeButton, ViewState, UserKeys,
        /// Settings and Transport, are also exposed to callers.
        /// </summary>
        private LgxSwitchLedAssignerControlViewModel OpenAppOnPRIRORA12Tab { get; }
        public LgxBoolAssignerControlViewModel IsPrirora12DspConnected { get; }
        public LgxSwitchLedAssignerControlViewModel IOModeButton { get; }
        public Prirora12ViewStateViewModel ViewState { get; }
        public Prirora12UserKeysViewModel UserKeys { get; }
        public Prirora12SettingsViewModel Settings { get; }

        private LgxSwitchLedAssignerControlViewModel SoloClearButton { get; }
        private LgxSwitchLedAssignerControlViewModel DimButton { get; }
        private LgxSwitchLedAssignerControlViewModel CutButton { get; }
        private LgxSwitchLedAssignerControlViewModel MonoButton { get; }
        private LgxSwitchLedAssignerControlViewModel PhaseInvertButton { get; }
        private LgxSwitchLedAssignerControlViewModel AltSpkEnableButton { get; }
        private LgxSwitchLedAssignerControlViewModel AltButton { get; }
        private LgxRealAssignerControlViewModel DimLevel { get; }
        private LgxRealAssignerControlViewModel AltSpkTrim { get; }

        private Prirora12MasterSectionViewModel MasterSection { get; }

        private SaveLoadPanel SaveLoad { get; }

        public TransportViewModel Transport { get; }
            
        private LgxSwitchLedAssignerControlViewModel ShowTransportBar { get; }
        private LgxSwitchLedAssignerControlViewModel ShowPageOptions { get; }

        /// <summary>
        /// Leaf controls call BuildAssignerControl with the unchanged scope and their name.
        /// Composite children instead receive scope.AppendName(name) and run their own LoadInScope,
        /// so their members are named one level deeper; for example, the user keys are named
        /// beneath UserKeys. Each name here matches the one used when the child was registered in
        /// the constructor.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            OpenAppOnPRIRORA12Tab.BuildAssignerControl(scope, nameof(OpenAppOnPRIRORA12Tab));
            IsPrirora12DspConnected.BuildAssignerControl(scope, nameof(IsPrirora12DspConnected));
            IOModeButton.BuildAssignerControl(scope, nameof(IOModeButton));
            ViewState.LoadInScope(scope.AppendName(nameof(ViewState)));
            UserKeys.LoadInScope(scope.AppendName(nameof(UserKeys)));
            Settings.LoadInScope(scope.AppendName(nameof(Settings)));
            SoloClearButton.BuildAssignerControl(scope, nameof(SoloClearButton));
            DimButton.BuildAssignerControl(scope, nameof(DimButton));
            CutButton.BuildAssignerControl(scope, nameof(CutButton));
            MonoButton.BuildAssignerControl(scope, nameof(MonoButton));
            PhaseInvertButton.BuildAssignerControl(scope, nameof(PhaseInvertButton));
            AltSpkEnableButton.BuildAssignerControl(scope, nameof(AltSpkEnableButton));
            AltButton.BuildAssignerControl(scope, nameof(AltButton));
            DimLevel.BuildAssignerControl(scope, nameof(DimLevel));
            AltSpkTrim.BuildAssignerControl(scope, nameof(AltSpkTrim));

            // Each group must be passed the same regularity its array was built from in the
            // constructor. Passing another one would produce names that differ from the ones
            // registered for those strips.
            LoadAllInScope(scope, m_analogueStrips, AssignerRegularity.PerPrirora12AnalogueInput);
            LoadAllInScope(scope, m_talkbackStrips, AssignerRegularity.PerPrirora12TalkbackChan);
            LoadAllInScope(scope, m_digitalStrips, AssignerRegularity.PerPrirora12DigitalInput);
            LoadAllInScope(scope, m_playbackReturnStrips, AssignerRegularity.PerPrirora12PlaybackReturn);

            MasterSection.LoadInScope(scope.AppendName(nameof(MasterSection)));
            SaveLoad.LoadInScope(scope.AppendName(nameof(SaveLoad)));
            Transport.LoadInScope(scope.AppendName(nameof(Transport)));
            ShowTransportBar.BuildAssignerControl(scope, nameof(ShowTransportBar));
            ShowPageOptions.BuildAssignerControl(scope, nameof(ShowPageOptions));
        }

        /// <summary>
        /// Binds each strip with the scope extended by the regularity text and the strip's array
        /// position. For example, index 2 of a regularity whose ToString() is
        /// "PerPrirora12DigitalInput" gives "PerPrirora12DigitalInput[2]". Every slot from 0 to
        /// Length-1 is visited, so each must hold a strip, and an empty array binds nothing.
        /// </summary>
        private static void LoadAllInScope(ControlIdBuilder scope,
            Prirora12StripViewModel[] viewModels, AssignerRegularity regularity)
        {
            // Computed once per call rather than once per strip, since every name in the loop
            // shares it.
            string regularityName = regularity.ToString();

            for (var i = 0; i < viewModels.Length; ++i)
            {
                viewModels[i].LoadInScope(scope.AppendName($"{regularityName}[{i}]"));
            }
        }
    }
}
