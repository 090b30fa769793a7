using System;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualMidi;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// Ids the program's start looks up, found where its start registers them: no lookup of these
    /// kinds is logged as failed while the program starts.
    /// </summary>
    [Collection("Program")]
    public class StartJoinsTests : StartedProgramTests
    {
        public StartJoinsTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void TheGroupBuildersLedAndNoFunctionIdsAreFoundOnTheLocalAssigner()
        {
            Assert.Empty(ErrorLines("passed location [Unknown]"));
        }

        [Fact]
        public void TheMidiCcSetsOfEveryLayerPointAtCcAndProgramChangeFunctionsTheStartBuilt()
        {
            Assert.Empty(ErrorLines("Failed to find MidiCcSet"));
            Assert.Empty(ErrorLines("Failed to find ProgramChangeSet"));
            Assert.Empty(ErrorLines(".MidiChannel"));
            Assert.Empty(ErrorLines("could not find function [\"ProgramChange"));
        }

        [Fact]
        public void NameOnlyIdsOfTheSurfaceGroupsFindTheGlobalFunctionsAndTheViewModelsControls()
        {
            Assert.Empty(ErrorLines("could not find function [\"LCD"));
            Assert.Empty(ErrorLines("could not find function [\"DawAutoModeNone"));
            Assert.Empty(ErrorLines("could not find function [\"LowBar"));
            Assert.Empty(ErrorLines("].CustomKeys["));
        }

        [Fact]
        public void TheMidiCcAndUf1SettingsRegistriesAreRestoredAndTheirGuiFunctionsFound()
        {
            foreach (string registry in new[] { "MidiCcProfileSettings", "Uf1ProfilesSettings" })
            {
                Assert.True(m_program.Program.WaitForOutput($"Registry {registry} restore completed OK", TimeSpan.FromSeconds(30)));
                Assert.Empty(ErrorLines($"could not find function [\"{registry}."));
            }
        }

        [Fact]
        public void NameOnlyGuiTransportGroupsJoinTheTransportViewModelsControls()
        {
            Assert.Empty(ErrorLines(".Transport."));
        }

        [Fact]
        public void TheUf1SwappersFindTheUf1TilesFunctionGroups()
        {
            Assert.Empty(ErrorLines("failed to find parent function group \"Uf1"));
        }

        [Fact]
        public void TheAbletonAndUf1HuiSwappersFindTheSwapPointsOfTheirLayerOptionsGroups()
        {
            Assert.Empty(ErrorLines("doesn't contain any SwapPoints"));
            Assert.Empty(ErrorLines("failed to find new contained function group \"Uf1NavCursorArrowFunctions"));
        }

        [Fact]
        public void TheDawLayerIdsOf022And036AreTheUf8LayerIdsThe041GroupsName()
        {
            Assert.Empty(ErrorLines("could not find control [\"ChannelViewMode"));
            Assert.Empty(ErrorLines("could not find control [\"SelectedChansInLayer"));
            Assert.Empty(ErrorLines("could not find function [\"LayerSelectionMode"));
        }

        [Fact]
        public void ThePluginEditorsMessageSplittersAndActivatorsJoinTheUf1AndUf8SurfaceFunctions()
        {
            Assert.Empty(ErrorLines("HuiPluginEditorSpecialMessage"));
            Assert.Empty(ErrorLines("could not find function [\"HuiPluginMode\""));
            Assert.Empty(ErrorLines("CurScrolledInsertIsActive"));
        }

        [Fact]
        public void TheHuiPluginEditorsParameterScribblesAreTheSwitchAndVPotTextsTheSurfacesRead()
        {
            Assert.Empty(ErrorLines("could not find function [\"HuiPluginEditorVPotText"));
            Assert.Empty(ErrorLines("could not find function [\"HuiPluginEditorSwitchText"));
        }

        [Fact]
        public void TheInputManagersAndTheHomePageFindTheGlobalTileTestModeAndFirmwareUpdateFunctions()
        {
            Assert.Empty(ErrorLines("could not find function [\"TileTestMode\""));
            Assert.Empty(ErrorLines("could not find function [\"TileFirmwareUpdate\""));
        }

        [Fact]
        public void ThePluginAndMeterPluginFunctionsAreFoundLocallyUnderTheIdsTheirMakersGive()
        {
            Assert.Empty(ErrorLines("passed location [Global]"));
            Assert.Empty(ErrorLines("passed location [Remote]"));
            Assert.Empty(ErrorLines("MeterPlugin"));
            Assert.Empty(ErrorLines("SelectedChanStrip"));
        }

        [Fact]
        public void TheUf1PluginMixerLayerSwitchReadsTheLayerOptionOfTheUf1Layer()
        {
            Assert.Empty(ErrorLines("could not find function [\"LayerOptionSelection\""));
        }

        [Fact]
        public void TheUf1MasterStripConfigGroupsJoinTheUf1LayersAutoSelectAndChannelRangeFunctions()
        {
            Assert.Empty(ErrorLines("could not find function [\"Uf1MasterStripAutoSelect\""));
            Assert.Empty(ErrorLines("could not find function [\"Uf1MasterStripChanRange\""));
        }

        [Fact]
        public void TheHuiPluginEditorsNameInsertAndPageTextsAreMadeUnderTheIdsTheSurfaceGroupsRead()
        {
            // Group entries that find no function are left out without a log line, so the plugin
            // editor of DAW layer 2 is built here as the program builds it (022's per-layer editor,
            // and 076's editor functions for the first port of the layer's DAW) on the test rig's
            // HUI port, and each id is looked up as 041's UF8 and UF1 groups read it.
            _ = DawTestRig.Instance;
            const int layer = 2;
            int port = LayerAndVirtualMidiPortMapping.GetVirtualMidiPortRangeForLayer(layer).First;
            new PerDawLayerPluginEditorFunctions(layer);
            new ControlRoomCorePluginEditorFunctions(port);

            foreach (var id in new[]
            {
                new FunctionId("HuiPluginEditorPluginNameText", AssignerRegularity.MosTile_PerTile, port),
                new FunctionId("HuiPluginEditorInsertInfoText", AssignerRegularity.MosTile_PerTile, port),
                new FunctionId("HuiPluginEditorInsertInfoText", AssignerRegularity.MidiPort, port),
                new FunctionId("HuiPluginEditorParamPageText", AssignerRegularity.ControlRoomPlugin, port),
                new FunctionId("HuiPluginEditorShortPluginNameText", AssignerRegularity.MidiPort, port),
            })
            {
                Assert.True(((IAssignerInternals)Assigner.TheAssigner).FindFunctionLocally(id) != null, $"No function {id}");
            }
        }

        [Fact]
        public void TheNucleusXTilesHoldSwitchesFindTheKeyboardIdDismissKeysTheStartMakes()
        {
            Assert.Empty(ErrorLines("could not find function [\"KeyboardIdDismiss\""));
        }

        [Fact]
        public void ThePerDawSelectionListAndSetterAndTheUf1AutomationSyncAreMadeWhereTheirReadersLook()
        {
            Assert.Empty(ErrorLines("could not find function [\"PerDawSelectedDawChannels"));
            Assert.Empty(ErrorLines("could not find function [\"Uf1ShiftMode\""));
            Assert.Empty(ErrorLines("Layer regularity is not valid"));
        }
    }

    /// <summary>
    /// A UF1 faked at the prompt of a started program, as TileConfiguration makes its assignment:
    /// in its own program, as the fake's held record switch logs an error line naming a
    /// ".Transport." control that StartJoinsTests reads for other ids.
    /// </summary>
    [Collection("Program")]
    public class FakedUf1AssignmentTests : StartedProgramTests
    {
        public FakedUf1AssignmentTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void AFakedUf1GetsThePermanentGroupAndHelperFunctionsThat041BuildsPerUf1Tile()
        {
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                Assert.True(prompt.FakeTile("FakeAUf1", "StartJoins.Uf1"));

                // The permanent group gives the UF1's control room switch the function that opens
                // the GUI on the page of the layer.
                Assert.True(prompt.CountAssigned("Evratix.Uf1.General.ControlRoomSwitch", "\"Uf1OpenGuiOnCorrectPageForLayer\"") >= 1);
            }

            string[] errors = ErrorLines();
            Assert.DoesNotContain(errors, line => line.Contains("Failed to find Control Group: \"Uf1Tile"));
            Assert.DoesNotContain(errors, line => line.Contains("could not find function [\"CurrentLayerLayerOption\""));
            Assert.DoesNotContain(errors, line => line.Contains("could not find function [\"MeterPluginActiveOnCurrentLayer\""));
            Assert.DoesNotContain(errors, line => line.Contains("[\"Logitonix.Uf1."));
        }

        [Fact]
        public void AFakedUf1OnAnMcuLayerGetsTheChannelEncoderModeSwitchOfTheUf1LayersModeChooser()
        {
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                prompt.Type("DAWcontrol SetPort 1 McuCubase");
                Assert.True(prompt.FakeTile("FakeAUf1", "StartJoins.Uf1Mcu"));
                prompt.Type("UFLayer SetLayer RegLayer 1 Daw1");
                prompt.Type("ASSigner GROUP SELection FIRE Uf1SelectLayer1 Global 0 0");

                Assert.True(prompt.CountAssigned("Evratix.Uf1.Channel.Encoder.Switch", "\"McuChannelEncoderMode.Switch\"") >= 1);
            }
        }

        [Fact]
        public void AFakedUf1OnAnMcuLayerGetsTheTransportMasterFunctionsTheStartBuildsOverThePortsTransportFunctions()
        {
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                prompt.Type("DAWcontrol SetPort 1 McuCubase");
                Assert.True(prompt.FakeTile("FakeAUf1", "StartJoins.Uf1Transport"));
                prompt.Type("UFLayer SetLayer RegLayer 1 Daw1");

                // Port 1's Play, or the transport master layer's, as the UF1 transport master selects.
                Assert.True(prompt.CountAssigned("Evratix.Uf1.Transport.PlaySwitch", "ID: " + new FunctionId("Uf1TransportMaster.Play", AssignerRegularity.Centre, 1, 0)) >= 1);
            }
            Assert.Empty(ErrorLines("could not find function [\"Uf1TransportMaster."));
        }
    }

    /// <summary>
    /// A UF8 faked at the prompt of a started program: the helpers 041's tile groups give its
    /// controls are made under the ids the groups read, and its strip controls are asked for on
    /// the tile strip regularity its boards make them on.
    /// </summary>
    [Collection("Program")]
    public class FakedUf8AssignmentTests : StartedProgramTests
    {
        public FakedUf8AssignmentTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void AFakedUf8sStripTopSwitchesGetTheSoftKeyColourAdapterOfTheirStrip_AndNoStripOrHelperLookupFails()
        {
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                Assert.True(prompt.FakeTile("FakeAUf8", "StartJoins.Uf8"));

                // The one-to-one group gives each of the eight top switches the soft key colour
                // adapter of its own strip.
                Assert.Equal(8, prompt.CountAssigned("Logitonix.DisplayTile.Strip.TopSwitch", "\"Uf8SoftKeyColourAdapter\"", 8));
            }

            string[] errors = ErrorLines();
            Assert.DoesNotContain(errors, line => line.Contains("[\"Logitonix.DisplayTile.Strip.SelectSwitch\"") || line.Contains("[\"Logitonix.DisplayTile.Strip.TopSwitch\"") || line.Contains("[\"Logitonix.EncoderTile.Strip."));
            Assert.DoesNotContain(errors, line => line.Contains("[\"Uf8SoftKeyColourAdapter") || line.Contains("[\"Uf8ViewKeyColourAdapter"));
            Assert.DoesNotContain(errors, line => line.Contains("[\"CurrentLayerLayerOption"));
            Assert.DoesNotContain(errors, line => line.Contains("IfValid\"") || line.Contains("[\"Uf8OpenGuiOnCorrectPageForLayer\""));
            Assert.DoesNotContain(errors, line => line.Contains("[\"ExcludeTileFromLayer."));
        }
    }

    /// <summary>
    /// A UF8 faked at the prompt of a started program, its first layer set to the plugin mixer:
    /// 007's display controls of the tile are made under the ids 041's tile groups read, so the
    /// plugin layer's strip groups give them their functions. In its own program, as it changes
    /// the layer target.
    /// </summary>
    [Collection("Program")]
    public class FakedUf8DisplayTests : StartedProgramTests
    {
        public FakedUf8DisplayTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void AFakedUf8sStripTrackNamesGetThePluginLayersLimitedTrackName_AndNoDisplayControlLookupFails()
        {
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                Assert.True(prompt.FakeTile("FakeAUf8", "StartJoins.Uf8Display"));
                prompt.Type("UFLayer SetLayer PerUf8Layer 1 PluginMixer");

                // The plugin layer's strip group gives the track name display of each of the eight
                // strips the length-limited track name of its own strip.
                Assert.Equal(8, prompt.CountAssigned("Logitonix.DisplayTile.Strip.Display.TrackName", "\"LimitedLengthTrackNameDisplayValue\"", 8));
            }

            // TopBgColour, read by the plugin layer's strip group, is made by no display.
            string[] errors = ErrorLines();
            Assert.DoesNotContain(errors, line => line.Contains("[\"Logitonix.DisplayTile.") && !line.Contains("[\"Logitonix.DisplayTile.Strip.Display.TopBgColour\""));
        }
    }

    /// <summary>
    /// A UC1 (plugin controller tile) faked at the prompt of a started program, in its own program
    /// as FakedUf1AssignmentTests fakes its UF1.
    /// </summary>
    [Collection("Program")]
    public class FakedUc1AssignmentTests : StartedProgramTests
    {
        public FakedUc1AssignmentTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void AFakedUc1sTileAndScreenControlsGetTheFunctionsOf041sPluginControllerGroups()
        {
            // A control the tile makes (039 PluginControllerTile) and one its screen makes (007
            // PluginTileDisplay), with the functions 041's PluginController.Functions give them.
            var expected = new[]
            {
                ("Logitonix.Pic.FineSwitch", "\"Momentary.EncoderFineAdjust\""),
                ("Logitonix.Pic.Screen.Display.TopString", "\"Uc1LcdTitleMain\""),
            };
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                Assert.True(prompt.FakeTile("FakeAUc1", "StartJoins.Uc1"));
                foreach (var (control, function) in expected)
                {
                    Assert.True(prompt.CountAssigned(control, function) >= 1, control);
                }
            }

            string[] errors = ErrorLines();
            Assert.DoesNotContain(errors, line => line.Contains("Failed to find Control Group: \"PluginController"));
            Assert.DoesNotContain(errors, line => line.Contains("[\"Evratix.Pic."));
            // TopBgColour is the one control 041 names that nothing makes.
            Assert.DoesNotContain(errors, line => line.Contains("could not find control [\"Logitonix.Pic.") && !line.Contains("TopBgColour"));
        }
    }

    /// <summary>
    /// A UF8 faked at the prompt of a started program, its first layer then set to the plugin
    /// mixer: the tile's fine switch gets the tile's momentary fine adjust switch (made per UF8
    /// tile, where the plugin layer's tile group reads it) and its screen saver display the
    /// console-wide screen saver state 031's InputManager makes. In its own program.
    /// </summary>
    [Collection("Program")]
    public class FakedUf8LayerChangeTests : StartedProgramTests
    {
        public FakedUf8LayerChangeTests(RunningProgram program) : base(program)
        {
        }

        [Fact]
        public void AFakedUf8SetToThePluginMixerGetsItsTilesFineAdjustAndTheConsolesScreenSaverState_AndNoLookupOfThemFails()
        {
            var expected = new[]
            {
                ("Logitonix.RightTile.Fine.Switch", "ID: " + new FunctionId("Momentary.EncoderFineAdjust", AssignerRegularity.PerNucleusXTile, 1, 0)),
                ("Logitonix.Tile.FineAdjustTrigger", "ID: " + new FunctionId("EncoderFineAdjust", AssignerRegularity.PerNucleusXTile, 1, 0)),
                ("Logitonix.DisplayTile.Display.ScreenSaverActive", "ID: " + new FunctionId("InputManager.TileScreenSaverState.State", AssignerRegularity.PerConsole, 0, 0)),
            };
            using (var prompt = new ProgramPrompt(m_program.Program))
            {
                Assert.True(prompt.FakeTile("FakeAUf8", "StartJoins.Uf8Layer"));
                prompt.Type("UFLayer SetLayer PerUf8Layer 1 PluginMixer");
                foreach (var (control, function) in expected)
                {
                    Assert.True(prompt.CountAssigned(control, function) >= 1, control);
                }
            }

            string[] errors = ErrorLines();
            Assert.DoesNotContain(errors, line => line.Contains("[\"InputManager.TileScreenSaverState.State\""));
            Assert.DoesNotContain(errors, line => line.Contains("EncoderFineAdjust\""));
            Assert.DoesNotContain(errors, line => line.Contains("Failed to find Control Group: \"PluginController"));
        }
    }
}
