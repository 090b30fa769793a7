using PRIRORA.AssignerLib.Helpers;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.ViewModels.Common;
using PRIRORA.LgxViewModel;
using LgxStringArrayAssignerControlViewModel = PRIRORA.NucleusXViewModel.LgxStringArrayAssignerControlViewModel;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
	/// <summary>
	/// Represents the client view model for a UF Control Surface Page (including Softkeys).
	/// </summary>
	public class UfPageViewModel : LgxViewModel.LgxViewModel
	{
		/// <summary>
		/// Also guards every access to m_viewKeys, which is left null when this is zero or
		/// negative.
		/// </summary>
		private readonly int m_numViewKeys;
		/// <summary>
		/// Also guards every access to m_secondaryTransportKeys, which is left null when this is
		/// zero or negative.
		/// </summary>
		private readonly int m_numSecondaryTransportKeys;
		/// <summary>
		/// Also guards every access to m_midiCcControls, which is left null when this is zero or
		/// negative.
		/// </summary>
		private readonly int m_numMidiCcKeys;
        /// <summary>
        /// Also guards every access to m_programChangeControls, which is left null when this is
        /// zero or negative.
        /// </summary>
        private readonly int m_numProgramChangeKeys;
		/// <summary>
		/// Kept so LoadInScope walks the same layer header indices the constructor created.
		/// </summary>
		private readonly AssignerRegularity m_layerHeaderRegularity;
		/// <summary>
		/// Kept so LoadInScope walks the same tile indices the constructor created. All per-tile
		/// arrays are sized from this regularity.
		/// </summary>
		private readonly AssignerRegularity m_tileRegularity;

		#region client state

		private readonly LayerHeaderViewModel[] m_layerHeaders;

		// client modifies/sends changed keys to server
		private readonly CustomisableKeyCollectionViewModel[] m_userKeys;
		private readonly CustomisableKeyCollectionViewModel[] m_viewKeys;
		private readonly CustomisableKeyCollectionViewModel[] m_secondaryTransportKeys;
		private readonly CustomisableKeyCollectionViewModel[] m_footSwitchKeys;

		// midi cc client modifies/sends changed keys to server
		private readonly MidiCcControlCollectionViewModel[] m_midiCcControls;
		private readonly ProgramChangeControlCollectionViewModel[] m_programChangeControls;

		#endregion // client state

		#region read only

		private readonly AdvancedHUISettingsViewModel m_advancedHuiSettings;
		private readonly AdvancedMCUSettingsViewModel m_advancedMcuSettings;
		private readonly LgxSwitchLedAssignerControlViewModel m_isTransportMaster;

		// enable to allow the UF master input/output slider to be automatically selected this DAW channel if a slider moves
		private readonly LgxSwitchLedAssignerControlViewModel m_enableUfMasterFaderAutoSelect;

		// controls which bank the UF master fader 1/2 selects if "EnableUfMasterFaderAutoSelect" is enabled
		private readonly LgxEnumAssignerControlViewModel<FaderSelDawChanRange> m_ufMasterFaderSelectDawChanRange;

		// a Cubase/Nuendo switch to set 0dB to -12dB on Bus and Group faders
		private readonly LgxSwitchLedAssignerControlViewModel m_cubaseNuendoSetToTwelveDb;

		#endregion // read only

		#region controls

		// client --> server ... tells the server which page to jump to.
		private UfPageSelectionViewModel PageSelection { get; }

		// first layer + soft key banks
		private LgxListSelectionViewModel UserBanks { get; }

		// MIDI banks
		private LgxListSelectionViewModel MidiCcUserBanks { get; }

		// plugin mixer global settings
		private PluginMixerGlobalSettingsViewModel PluginMixerGlobalSettings { get; }

		// server --> client ... this string array contains all available commands the DAW offers.
		private LgxStringArrayAssignerControlViewModel AvailableDawCommands { get; }

		// client --> server ... this is a string array that contains all predefined commands the DAW offers.
		//                       a predecessor called this "Shortcuts", therefore the old assignerId name remains.
		private LgxKeyCommandAssignerControlViewModel PredefinedShortcuts { get; }

		// open DAW application on tab connects / disconnects.
		private LgxSwitchLedAssignerControlViewModel OpenAppOnTab { get; }

		// save and load the page to disk and share them with the server (module).
		private SaveLoadPanel SaveLoad { get; }

		// save and load midi cc controls to disk and share them with the server (module).
		private SaveLoadPanel MidiCcSaveLoad { get; }

		// Turn on / off the settings buttons in the top bar of the UF explorer
		private LgxSwitchLedAssignerControlViewModel ShowPageOptions { get; }

		#endregion // controls

		/// <summary>
		/// Initializes a new instance of the <see cref="UfPageViewModel"/> class.
		/// </summary>
		/// <param name="numViewKeys">A positive integer / bool to indicate the number of View keys.
		/// This is 0 / false for Console or 3 for Vision.</param>
		/// <param name="numSecondaryTransportKeys">A positive integer / bool to indicate the number of Secondary Transport keys.
		/// This is 0 / false for Console or 2 for Vision.</param>
		/// <param name="numMidiCcKeys">A positive integer / bool to indicate the number of MIDI Cc assignments per tile.
		/// This is 0 / false for Console or 4 for Vision.</param>
		/// <param name="numProgramChangeKeys">A positive integer / bool to indicate the number of MIDI Program Change assignments per tile.
		/// this is 0 / false for Console or 4 for Vision.</param>
		/// <param name="layerHeaderRegularity">Page regularity of layer headers on this surface page.</param>
		/// <param name="tileRegularity">Page regularity of tiles and soft keys on this surface page.</param>
		/// <param name="softKeyRegularity">Page regularity of the soft keys on this surface page.</param>
		public UfPageViewModel(int numViewKeys, int numSecondaryTransportKeys, int numMidiCcKeys, int numProgramChangeKeys,
				AssignerRegularity layerHeaderRegularity, AssignerRegularity tileRegularity, AssignerRegularity softKeyRegularity)
		{
			// The key counts are stored because LoadInScope repeats the same "greater than zero"
			// checks. The checks in both places must agree, or LoadInScope reaches into a null
			// array.
			m_numViewKeys = numViewKeys;
			m_numSecondaryTransportKeys = numSecondaryTransportKeys;
			m_numMidiCcKeys = numMidiCcKeys;
		    m_numProgramChangeKeys = numProgramChangeKeys;
			m_layerHeaderRegularity = layerHeaderRegularity;
			m_tileRegularity = tileRegularity;

			// Each child is registered under a name that LoadInScope passes again for the same
			// child. A name changed in one place only no longer matches the other.
			AddChildViewModel(PageSelection = new UfPageSelectionViewModel(), nameof(PageSelection));

			AddChildViewModel(AvailableDawCommands  = new LgxStringArrayAssignerControlViewModel(), nameof(AvailableDawCommands));
			AddChildViewModel(PredefinedShortcuts   = new LgxKeyCommandAssignerControlViewModel(), nameof(PredefinedShortcuts));

			AddChildViewModel(OpenAppOnTab          = new LgxSwitchLedAssignerControlViewModel(), nameof(OpenAppOnTab));

			AddChildViewModel(SaveLoad              = new SaveLoadPanel(), nameof(SaveLoad));
			AddChildViewModel(MidiCcSaveLoad        = new SaveLoadPanel(), nameof(MidiCcSaveLoad));

			AddChildViewModel(ShowPageOptions       = new LgxSwitchLedAssignerControlViewModel(), nameof(ShowPageOptions));

			// first user banks
			m_layerHeaders = new LayerHeaderViewModel[layerHeaderRegularity.NumRegulars()];
			// Regular values are mapped through ToIndex, so the array slot and the "[l]" in the
			// name are a zero-based index, not the regular value itself.
			foreach (int lr in layerHeaderRegularity.AllRegulars())
			{
				int l = layerHeaderRegularity.ToIndex(lr);
				// LoadInScope appends the same "LayerHeaders[{l}]" text, so both strings must stay
				// identical.
				AddChildViewModel(m_layerHeaders[l] = new LayerHeaderViewModel(), $"LayerHeaders[{l}]");
			}
			
			AddChildViewModel(UserBanks = new LgxListSelectionViewModel(), nameof(UserBanks));

			int numRegulars = tileRegularity.NumRegulars();
			// softKeyRegularity only sizes each user key collection and is not stored. LoadInScope
			// never needs it.
			m_userKeys = new CustomisableKeyCollectionViewModel[numRegulars];

			// The array is allocated only for surfaces that have view keys. With zero keys it
			// stays null and no child is registered.
			if (m_numViewKeys > 0)
			{
				m_viewKeys = new CustomisableKeyCollectionViewModel[numRegulars];
			}

			if (m_numSecondaryTransportKeys > 0)
			{
				m_secondaryTransportKeys = new CustomisableKeyCollectionViewModel[numRegulars];
			}

			// Foot switch arrays are always allocated, unlike view and secondary transport keys.
			m_footSwitchKeys = new CustomisableKeyCollectionViewModel[numRegulars];

			// then all page banks
			foreach (int tr in tileRegularity.AllRegulars())
			{
				// One entry per tile regular goes into every per-tile array, so all of them share
				// the same index range.
				int t = tileRegularity.ToIndex(tr);

				// user key banks
				m_userKeys[t] = new CustomisableKeyCollectionViewModel(softKeyRegularity.NumRegulars());
				AddChildViewModel(m_userKeys[t], $"UserKeys[{t}]");

				// this enables manual popout decoding without having to
				//  change the client code (i.e. a user can map the shortcut
				//  "Toggle Popout 1" to the center view key to get similar
				//  functionality as Vision popouts).
				if (m_numViewKeys > 0)
				{
					// Each tile gets its own collection of m_numViewKeys keys. The collections are
					// separate per tile, not shared.
					m_viewKeys[t] = new CustomisableKeyCollectionViewModel(m_numViewKeys);
					AddChildViewModel(m_viewKeys[t], $"ViewKeys[{t}]");
				}

				// secondary transport button banks
				if (m_numSecondaryTransportKeys > 0)
				{
					m_secondaryTransportKeys[t] = new CustomisableKeyCollectionViewModel(m_numSecondaryTransportKeys);
					AddChildViewModel(m_secondaryTransportKeys[t], $"SecondaryTransportKeys[{t}]");
				}

				// foot switch button banks (always available)
				m_footSwitchKeys[t] = new CustomisableKeyCollectionViewModel(2);
				AddChildViewModel(m_footSwitchKeys[t], $"FootSwitchKeys[{t}]");
			}
			
			AddChildViewModel(MidiCcUserBanks = new LgxListSelectionViewModel(), nameof(MidiCcUserBanks));

			// MIDI user Cc and program change
			if (m_numMidiCcKeys > 0)
			{
				// Sized by the tile regularity, so MIDI CC banks follow the same index as the key
				// banks above.
				m_midiCcControls = new MidiCcControlCollectionViewModel[numRegulars];

				foreach (int tr in tileRegularity.AllRegulars())
				{
					int t = tileRegularity.ToIndex(tr);

					m_midiCcControls[t] = new MidiCcControlCollectionViewModel(m_numMidiCcKeys);
					AddChildViewModel(m_midiCcControls[t], $"MidiCcControls[{t}]");
				}
			}

			if (m_numProgramChangeKeys > 0)
			{
				m_programChangeControls = new ProgramChangeControlCollectionViewModel[numRegulars];

				foreach (int tr in tileRegularity.AllRegulars())
				{
					int t = tileRegularity.ToIndex(tr);

					m_programChangeControls[t] = new ProgramChangeControlCollectionViewModel(m_numProgramChangeKeys);
					// The registered name carries the "MidiCc" prefix even for program change
					// controls. LoadInScope uses the same string, and both must change together.
					AddChildViewModel(m_programChangeControls[t], $"MidiCcProgramChangeControls[{t}]");
				}
			}

			// misc
			AddChildViewModel(m_enableUfMasterFaderAutoSelect        = new LgxSwitchLedAssignerControlViewModel(), "EnableUfMasterFaderAutoSelect");
			// These misc controls use literal names instead of nameof, because the fields carry an
			// "m_" prefix. The literals are repeated in LoadInScope.
			AddChildViewModel(m_ufMasterFaderSelectDawChanRange      = new LgxEnumAssignerControlViewModel<FaderSelDawChanRange>(), "UfMasterFaderSelectDawChanRange");
			AddChildViewModel(m_cubaseNuendoSetToTwelveDb            = new LgxSwitchLedAssignerControlViewModel(), "CubaseNuendoSetToTwelveDb");

			AddChildViewModel(m_advancedHuiSettings                  = new AdvancedHUISettingsViewModel(), "AdvancedHUISettings");
			AddChildViewModel(m_advancedMcuSettings                  = new AdvancedMCUSettingsViewModel(), "AdvancedMCUSettings");
			AddChildViewModel(m_isTransportMaster                    = new LgxSwitchLedAssignerControlViewModel(), "IsTransportMaster");

			AddChildViewModel(PluginMixerGlobalSettings              = new PluginMixerGlobalSettingsViewModel(), nameof(PluginMixerGlobalSettings));
		}

		/// <summary>
		/// Loads the child view models in scope.
		/// </summary>
		/// <param name="scope">The scope.</param>
		public void LoadInScope(ControlIdBuilder scope)
		{

			// user configuration commands (no bank)
			PageSelection.BuildAssignerControl(scope, nameof(PageSelection));

			// Controls with no bank are built directly in the page scope. Nested view models get
			// their own appended scope segment.
			AvailableDawCommands.BuildAssignerControl(scope, nameof(AvailableDawCommands));
			PredefinedShortcuts.BuildAssignerControl(scope, nameof(PredefinedShortcuts));
			OpenAppOnTab.BuildAssignerControl(scope, nameof(OpenAppOnTab));

			// The two save/load panels are the same type. Only their appended names keep their
			// control ids apart.
			SaveLoad.LoadInScope(scope.AppendName(nameof(SaveLoad)));
			MidiCcSaveLoad.LoadInScope(scope.AppendName(nameof(MidiCcSaveLoad)));

			// surface configuration commands
			ShowPageOptions.BuildAssignerControl(scope, nameof(ShowPageOptions));

			// This iterates the stored regularity again and relies on the constructor having
			// filled every index it yields.
			foreach (int lr in m_layerHeaderRegularity.AllRegulars())
			{
				int l = m_layerHeaderRegularity.ToIndex(lr);
				m_layerHeaders[l].LoadInScope(scope.AppendName($"LayerHeaders[{l}]"));
			}

			UserBanks.LoadInScope(scope.AppendName(nameof(UserBanks)));

			// The order and guards here mirror the constructor. A slot skipped there would be null
			// here.
			foreach (int tr in m_tileRegularity.AllRegulars())
			{
				int t = m_tileRegularity.ToIndex(tr);

				// user key banks
				m_userKeys[t].LoadInScope(scope.AppendName($"UserKeys[{t}]"));

				// this enables manual popout decoding without having to
				// change the client code (i.e. a user can map the shortcut
				// "Toggle Popout 1" to the center view key to get similar
				// functionality as Vision popouts).
				if (m_numViewKeys > 0)
				{
					m_viewKeys[t].LoadInScope(scope.AppendName($"ViewKeys[{t}]"));
				}

				// secondary transport button banks
				if (m_numSecondaryTransportKeys > 0)
				{
					m_secondaryTransportKeys[t].LoadInScope(scope.AppendName($"SecondaryTransportKeys[{t}]"));
				}

				// foot switch button banks (always available)
				m_footSwitchKeys[t].LoadInScope(scope.AppendName($"FootSwitchKeys[{t}]"));
			}

			MidiCcUserBanks.LoadInScope(scope.AppendName(nameof(MidiCcUserBanks)));

			// MIDI user Cc
			foreach (int tr in m_tileRegularity.AllRegulars())
			{
				// The MIDI CC and program change checks sit inside one loop here, unlike the
				// constructor's two loops. Both give the same set of indices.
				int t = m_tileRegularity.ToIndex(tr);

				if (m_numMidiCcKeys > 0)
				{
					m_midiCcControls[t].LoadInScope(scope.AppendName($"MidiCcControls[{t}]"));
				}

                if (m_numProgramChangeKeys > 0)
                {
                    // This must use the exact name registered in the constructor, including the
                    // "MidiCc" prefix.
                    m_programChangeControls[t].LoadInScope(scope.AppendName($"MidiCcProgramChangeControls[{t}]"));
                }
			}

			// misc
			m_enableUfMasterFaderAutoSelect.BuildAssignerControl(scope, "EnableUfMasterFaderAutoSelect");
			// These literals must match the names given to AddChildViewModel in the constructor.
			m_ufMasterFaderSelectDawChanRange.BuildAssignerControl(scope, "UfMasterFaderSelectDawChanRange");
			m_cubaseNuendoSetToTwelveDb.BuildAssignerControl(scope, "CubaseNuendoSetToTwelveDb");

			m_advancedHuiSettings.LoadInScope(scope.AppendName("AdvancedHUISettings"));
			m_advancedMcuSettings.LoadInScope(scope.AppendName("AdvancedMCUSettings"));
			m_isTransportMaster.BuildAssignerControl(scope, "IsTransportMaster");

			PluginMixerGlobalSettings.LoadInScope(scope.AppendName(nameof(PluginMixerGlobalSettings)));
		}
	}
}
