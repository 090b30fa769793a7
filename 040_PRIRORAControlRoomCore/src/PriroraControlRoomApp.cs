/*
 * Sets up start-up for the control room core. It first stores init parameters, then appends named
 * init steps to the console app's main init section in a fixed order. A second section runs once,
 * when a Prirora12 tile is first selected. Most steps construct objects or call Init on singletons
 * such as ControlRoomSettings, PathInitialisation.Instance and GroupManager, and later steps rely
 * on the state that earlier steps leave there. For example, storages are registered before
 * functions are built and are finished after them, and DAW port configuration is initialised
 * before it is applied. The lifecycle overrides mostly trace, and at shutdown they also stop GUI
 * connections and plug-in discovery.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GarvaNia;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using Options;
using PRIRORA.PropertyNotification;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.RalneRen.ScreenSaver;
using PRIRORA.RalneRen.TileScreenSaver;
using PRIRORA.StatusBarLib;
using PRIRORA.TalbeVik;
using PRIRORA.ValdaRio;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.MacVirtualMidi;
using PRIRORA.TeVirtualMidiPortLib;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;
using static PRIRORA.UtilsLib.LifetimeManagement;
using PRIRORA.VirtualMidi;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.MidiUtilsLib;
using PRIRORA.SimpleControlProtocol.DspManagement;
using ControlRoomCore.DeviceTest;
using PRIRORA.ControlRoomCore.DeviceTest;
using PRIRORA.ControlRoomCore.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.ControlRoomCore.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.ControlRoomCore.AudioServer.CentreSectionLib;
using PRIRORA.ControlRoomCore.AssignerConfig.Prirora12Gui;
using PRIRORA.ControlRoomCore.Functions.Prirora12Gui;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.ControlRoomCore.Functions.NucleusX;
using PRIRORA.Communication.Ftdi;
using PRIRORA.DravaTra;
using PRIRORA.ControlRoomCore.Tiles;
using PRIRORA.MeterSlotsLib;
using PRIRORA.ControlRoomCore.Settings;
using PRIRORA.ControlRoomCore.GuiManager;
using PRIRORA.ControlRoomCore.Functions.PluginMixerGui;
using PRIRORA.ControlRoomCore.ViewModels;
using PRIRORA.LgxViewModel;
using PRIRORA.ControlRoomCore.PluginController;
using PRIRORA.ControlRoomCore.Plugin.PluginManagement;
using PRIRORA.ControlRoomCore.Plugin.Layering;
using PRIRORA.ControlRoomCore.Plugin.Solo;
using PRIRORA.ControlRoomCore.Plugin.SelectedPlugin;
using PRIRORA.ControlRoomCore.Metering;
using PRIRORA.ControlRoomCore.Daw.SelectionManagement;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Daw.FineMode;
using PRIRORA.ControlRoomCore.Daw.HuiScribbles;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor;
using PRIRORA.ControlRoomCore.Daw.HuiChannelMode;
using PRIRORA.PriroraDeviceControlsEx;
using PRIRORA.ControlRoomCore.UsbAudioDevices;

namespace PRIRORA.ControlRoomCore
{
	// This class is the Main Application
	public sealed class PriroraControlRoomApp : LogitonixDeviceControllerApp
	{
		/// <summary>
		/// Passed to NotificationManager.SetViewModelVersion in CreateDataRoot before the root view
		/// model is created.
		/// </summary>
		private const Int32 CurrentViewModelVersion = 1;

		/// <summary>
		/// The base parameters are added first, then these keys, which take the form "Section.Name"
		/// with a string, Boolean or Int64 value.
		/// </summary>
		protected override void ConfigureInitParameters()
		{
			base.ConfigureInitParameters();

			InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2323);
			// Console reading follows IsAConsoleApp, which is evaluated again below to decide
			// whether a console tile is added.
			InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", IsAConsoleApp());
			InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "ControlRoomCore");

			InitParameters.AddParameter("Interpreter.AddExit", true);

			// Only add the console tile if we are in real console mode
			if (IsAConsoleApp())
			{
				InitParameters.AddParameter("AddConsoleInitSections.ConsoleTile", "Control Room Core");
			}

			InitParameters.AddParameter("DisplaySystemInformation.Required", true);

			// The memory limits are in bytes and the L suffix makes each product an Int64, so 400
			// * 1024 * 1024L is 419,430,400. The limits step down from maximum (400 MiB) to high
			// (300 MiB) to normal (200 MiB).
			InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 400 * 1024 * 1024L);
			InitParameters.AddParameter("GarbageTest.HighMemoryUse", 300 * 1024 * 1024L);
			InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 200 * 1024 * 1024L);
			// Both trace deltas are 10 MiB, which is 10,485,760 bytes.
			InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 10 * 1024 * 1024L);
			InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 10 * 1024 * 1024L);

			// The instance lock file is named JustOneCore and sits in
			// SystemFilePaths.ConfigFileDir.
			InitParameters.AddParameter("Instances.InstanceLockFileName", Path.Combine(SystemFilePaths.ConfigFileDir, "JustOneCore"));
		}

		/// <summary>
		/// Each read builds a new InitSection, so it is read once only, in ConfigureInitOrder, and
		/// that single instance receives the Prirora12 steps.
		/// </summary>
		private InitSection Prirora12DeviceMainInitSection => new InitSection("OnPrirora12DeviceDetected.Main", false);

		/// <summary>
		/// The base order is configured first, so the steps added here go after anything the
		/// sections already hold.
		/// </summary>
		protected override void ConfigureInitOrder()
		{
			base.ConfigureInitOrder();

			AddEntriesToMainInitSection(GetConsoleAppMainInitSection());

			AddEntriesToPrirora12MainInitSection(Prirora12DeviceMainInitSection);
		}

		/// <summary>
		/// Steps run in the order they are appended, and several depend on earlier ones.
		/// InitNetworkInfo precedes StartAcceptingConnections, and InitFileSettings precedes every
		/// function builder. CreateGroups precedes CreateDataRoot, which assigns the groups.
		/// InitDawControlManager precedes ApplyDawConfiguration.
		/// </summary>
		private void AddEntriesToMainInitSection(InitSection initSection)
		{
			initSection.AddLast(CreateInitElement("Thread Lister", InitThreadLister));
			initSection.AddLast(CreateInitElement("Export Report Output Wait", ExportReportThreadWait));
			initSection.AddLast(CreateInitElement("Init NetworkInfo", InitNetworkInfo));
			// Initialises the assigner, which the base class obtains through the CreateAssigner
			// override below.
			initSection.AddLast(CreateInitElement("Initialise Assigner", InitialiseAssigner));
			initSection.AddLast(CreateInitElement("Status Bar", CreateStatusBar));
			initSection.AddLast(CreateInitElement("Settings", InitFileSettings));

			// Initialises the DawPortConfigurationFunctions singleton, whose ports are configured
			// from init values much later, in ApplyDawConfiguration.
			initSection.AddLast(CreateInitElement("DAW Control Manager", InitDawControlManager));

			// Builds the NucleusX and UF1 config functions ahead of the per-product DAW step. That
			// step reads NucleusXConfigFunctionsBuilder.TransportMasterFuncId and
			// Uf1ConfigFunctionsBuilder.TransportMasterFuncId.
			initSection.AddLast(CreateInitElement("Nucleus X Config Functions", InitNucleusXConfigFunctions));
			initSection.AddLast(CreateInitElement("Plugin Mixer Gui Functions", InitPluginMixerGuiFunctions));
			initSection.AddLast(CreateInitElement("PRIRORA 12 Static Gui Functions", InitStaticPrirora12GuiFunctions));
			initSection.AddLast(CreateInitElement("DAW Layer Functions", InitDawLayerFunctions));
			initSection.AddLast(CreateInitElement("HUI Extensions", InitHuiLayerExtensions));
			initSection.AddLast(CreateInitElement("Per-Product DAW Functions", InitPerProductDawFunctions));
			initSection.AddLast(CreateInitElement("Plugin Controller Functions", InitPluginControllerFunctions));
			// Constructs PathInitialisation here in the main section, so it exists before the
			// Prirora12 section asks for PathInitialisation.Instance.
			initSection.AddLast(CreateInitElement("Audio Product Infrastructure", InitAudioProductInfrastructure));

			initSection.AddLast(CreateInitElement("Init GUI Manager", InitGuiManager));
			// Groups are built here and assigned only at the end of CreateDataRoot, after the view
			// model tree has loaded.
			initSection.AddLast(CreateInitElement("Function and Control Groups", CreateGroups));

			initSection.AddLast(CreateInitElement("CSGS Init", InitConsoleStorageGenericStorage));
			initSection.AddLast(CreateInitElement("Create Data Root", CreateDataRoot));
			initSection.AddLast(CreateInitElement("Create Plugin Mixer Gui Manager", CreatePluginMixerGuiManager));
			initSection.AddLast(CreateInitElement("Create ProtoBuf Manager", CreateProtoBufManager));
			// Accepting GUI connections comes after the data root, plug-in mixer GUI manager and
			// ProtoBuf manager have been created.
			initSection.AddLast(CreateInitElement("Start Accepting Connections", StartAcceptingConnections));
			initSection.AddLast(CreateInitElement("Start Device Detection", StartDeviceDetection));
			initSection.AddLast(CreateInitElement("Start EvratixAudioDeviceManager", StartAudioDeviceDetection));

			initSection.AddLast(CreateInitElement("Initialise Tile Screen Saver Manager", InitTileScreenSaverManager));
			initSection.AddLast(CreateInitElement("Initialise Hibernation Manager", InitSurfaceHibernationManager));

			initSection.AddLast(CreateInitElement("Virtual MIDI", InitVirtualMidi));
			// Runs after virtual MIDI ports are created and after the DAW port configuration
			// singleton was initialised.
			initSection.AddLast(CreateInitElement("DAW Configuration", ApplyDawConfiguration));

			// Finishes only the Nucleus and PluginController files. The Prirora12 file is
			// finished in the dynamic section, after the device has been detected.
			initSection.AddLast(CreateInitElement("Settings Restore", CompleteUf8Uc1InitFileSettings));

			initSection.AddLast(CreateInitElement("Register Stack Dump With Export Report", RegisterStackDumpWithExportReport));

			// The same flag guards registration of the Prirora12 settings storage in
			// InitFileSettings.
			if (Options.Options.SupportsPrirora12Tile)
			{
				initSection.AddLast(CreateInitElement("PRIRORA12 Test Cmd",
					(_) => AddTestCommands()));
			}
		}

		/// <summary>
		/// These steps run only through the dynamic init that is registered for the Prirora12 tile
		/// type, and only once. Paths are built after the unit mapping and the early centre section
		/// setup, and before the post-path centre section completion. The settings restore comes
		/// last, so every storage value has been registered by then.
		/// </summary>
		private void AddEntriesToPrirora12MainInitSection(InitSection initSection)
		{
			// The lambda ignores its InitParameters and only marks the Prirora12 as detected in
			// the driver manager.
			initSection.AddLast(CreateInitElement("PRIRORA12 Detected",
				_ => ControlRoomDriverManager.SetPrirora12Detected()));
			// Meter settings are set up before DSP comms register the meter handler that feeds the
			// USB audio meter cache.
			initSection.AddLast(CreateInitElement("PRIRORA12 Meter Settings", InitPrirora12MeteringSettings));
			initSection.AddLast(CreateInitElement("PRIRORA12 Dsp Comms.", InitPrirora12DspComms));
			initSection.AddLast(CreateInitElement("PRIRORA12 Path to Unit Mapping", RegisterPrirora12PathToUnitMapping));
			initSection.AddLast(CreateInitElement("PRIRORA12 CentreSection Early", EarlyInitPrirora12CentreSection));
			// Relies on the PathInitialisation built by the main section's Audio Product
			// Infrastructure step.
			initSection.AddLast(CreateInitElement("PRIRORA12 Paths", InitPrirora12Paths));
			initSection.AddLast(CreateInitElement("PRIRORA12 CentreSection Post Paths", CompleteInitPrirora12CentreSection));
			initSection.AddLast(CreateInitElement("PRIRORA12 Meter Clears", InitPrirora12MeterClearFunctions));
			initSection.AddLast(CreateInitElement("PRIRORA12 Test Functions", InitPrirora12TestFunctions));
			initSection.AddLast(CreateInitElement("PRIRORA12 Gui Functions and Groups", InitDynamicPrirora12Gui));
			// Only the Prirora12 file is finished here. The other files were finished by
			// CompleteUf8Uc1InitFileSettings in the main section.
			initSection.AddLast(CreateInitElement("PRIRORA12 Settings Restore", CompletePriroRa12InitFileSettings));

			// Makes the section run the first time a Prirora12 tile is selected, not on later
			// selections.
			AddOneTimeDynamicInitForTile(TileType.Prirora12, DynamicInitAction.Prirora12DeviceDetected);
			// The action key given here must match the one on the previous line, or the tile
			// selection would trigger no section.
			AddInitSectionForDynamicInit(DynamicInitAction.Prirora12DeviceDetected, initSection);
		}

		/// <summary>
		/// Decides whether the process has a console window by probing it.
		/// </summary>
		private static Boolean IsAConsoleApp()
		{
			try
			{
				// This causes an exception if the console isn't there.
				return Console.WindowHeight > 0;
			}
			catch
			{
				// Every exception type is caught, and a reported height of 0 also counts as having
				// no console.
				return false;
			}
		}

		private static void InitThreadLister(InitParameters parameters)
		{
			// Init runs before AddCommands, so the commands are added only after the thread lister
			// is set up.
			CoreListThreads.Init();
			CoreListThreads.AddCommands();
		}

		private static void ExportReportThreadWait(InitParameters parameters)
		{
			// Registers a callback that the export report invokes while it waits for its output.
			Singleton<ExportReport>.Instance.RegisterWaitForOutputAction(WaitForExportReportOutputToBeOutput);
		}

		private static void WaitForExportReportOutputToBeOutput()
		{
			// Environment.TickCount is in milliseconds. The logged figure is end minus start, so a
			// start of 1000 and an end of 2500 gives "Waited 1500ms" whatever limit was passed.
			Int32 startTick = Environment.TickCount;
			TelnetAndSeverityInit.WaitForOutputToComplete(2000);
			Int32 endTick = Environment.TickCount;
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, $"Waited {endTick - startTick}ms for Export Report output to complete.");
		}

		#region Network Info

		private static void InitNetworkInfo(InitParameters parameters)
		{
			// Has to be done early in the Sequence before any GUI connections are accepted as
			// the Gui relies in networkInfo being initialised.
			Singleton<HostNetworkInfo>.Instance.InitialiseFromHostProvider(new ControlRoomCoreNetworkInfo());
		}

		#endregion

		#region PRIRORA 12
		/// <summary>
		/// Meter data arriving in the PRIRORA 12 meter table is routed into the shared USB audio
		/// meter cache as the table's meters, from meter 0. Prirora12DspInit.Initialise is called
		/// first, before the handler is registered.
		/// </summary>
		private void InitPrirora12DspComms(InitParameters parameters)
		{
			// The DSP layer is initialised before any meter data handler is registered with it.
			Prirora12DspInit.Initialise();

			var meterProcessor = new UsbAudioDeviceMeterInputValuesProcessor(
				"PRIRORA12Meters",
				UsbAudioDeviceMeterValuesCache.ValuesCache,
				MeterType.MinimumLevelNormalised,
				Prirora12Constants.Prirora12NumberOfMetersInTable,
				0);

			// The delegate holds a reference to meterProcessor, so the processor stays reachable
			// for as long as the handler remains registered.
			Prirora12DspInit.RegisterMeterDataHandler(Prirora12Constants.Prirora12MeterTableNumber, meterProcessor.ProcessInputValues);
		}
		#endregion

		#region Assigner

		/// <summary>
		/// Returns a new ControlRoomCoreAssigner on every call.
		/// </summary>
		protected override Assigner CreateAssigner(InitParameters parameters)
		{
			return new ControlRoomCoreAssigner();
		}

		#endregion Assigner

		#region Status Bar

		private static void CreateStatusBar(InitParameters initParameters)
		{
			// Status bar functions are registered at System regularity, index 0.
			Singleton<StatusBar>.Instance.Initialise("ControlRoomCore Status Bar", AssignerRegularity.System, 0);
		}

		#endregion Status Bar

		#region Config Files

		/// <summary>
		/// Opens the settings and registers each storage. The Prirora12 storage is registered only
		/// when the tile is supported, which matches its FinishInit in the dynamic section.
		/// </summary>
		private static void InitFileSettings(InitParameters initParameters)
		{
			// BeginInit must precede every Init*Storage call, and each file is finished later
			// through FinishInit with its FileStorageFileId.
			Singleton<ControlRoomSettings>.Instance.BeginInit();

			Singleton<ControlRoomSettings>.Instance.InitNucleusStorage();
			Singleton<ControlRoomSettings>.Instance.InitPluginControllerStorage();
			Singleton<ControlRoomSettings>.Instance.InitMidiCcStorage();
			Singleton<ControlRoomSettings>.Instance.InitUf1Storage();
			if (Options.Options.SupportsPrirora12Tile)
			{
				Singleton<ControlRoomSettings>.Instance.InitPrirora12Storage();
			}
			// The memento storage receives functions created with
			// GenericFunctionStorageClass.MementoFileStorage, such as the Prirora12 test
			// functions.
			Singleton<ControlRoomSettings>.Instance.InitMementoStorageGenericStorage();
		}

		private static void InitConsoleStorageGenericStorage(InitParameters initParameters)
		{
			// Loads stored values after the groups are built and before the data root is created.
			ConsoleStorageGenericStorage.LoadValuesFromFile();
		}

		/// <summary>
		/// Finishes the four files whose storages InitFileSettings registered: Nucleus, plug-in
		/// controller, MIDI CC and UF1. It runs after every function in the main section has been
		/// built.
		/// </summary>
		private static void CompleteUf8Uc1InitFileSettings(InitParameters initParameters)
		{
			Singleton<ControlRoomSettings>.Instance.FinishInit(FileStorageFileId.Nucleus);
			Singleton<ControlRoomSettings>.Instance.FinishInit(FileStorageFileId.PluginController);
			Singleton<ControlRoomSettings>.Instance.FinishInit(FileStorageFileId.MidiCcGenericFunctions);
			Singleton<ControlRoomSettings>.Instance.FinishInit(FileStorageFileId.Uf1GenericFunctions);
		}

		private static void CompletePriroRa12InitFileSettings(InitParameters initParameters)
		{
			Singleton<ControlRoomSettings>.Instance.FinishInit(FileStorageFileId.Prirora12);
		}

		private static void RegisterStackDumpWithExportReport(InitParameters initParameters)
		{
			// The same stack dump also runs when shutdown begins.
			Singleton<ExportReport>.Instance.RegisterInfoAction("Dump Stack", CoreListThreads.DumpStackToTerminal);
		}

		#endregion Config Files

		private static void InitGuiManager(InitParameters initParameters)
		{
			// The GUI app starter is initialised before the zoom button.
			GuiAppStarter.Initialise();

			GuiZoomButton.Initialise();
		}

		private static void InitNucleusXConfigFunctions(InitParameters initParameters)
		{
			NucleusXConfigFunctionsBuilder.BuildFunctions();
			// The UF1's configuration functions, which the UF1 tile and GUI groups name.
			Functions.UF1.Uf1ConfigFunctionsBuilder.BuildFunctions();
			Functions.Common.UfSharedConfigFunctionsBuilder.BuildFunctions();
			// The keyboard ID dismiss keys of every NucleusX and UF1 tile.
			new Functions.KeyboardCommandFunctions();
		}

		private static void InitPluginMixerGuiFunctions(InitParameters initParameters)
		{
			PluginMixerGuiFunctionsBuilder.BuildFunctions();
		}

		private static void RegisterPrirora12PathToUnitMapping(InitParameters initParameters)
		{
			PathInitialisation.Instance.RegisterPrirora12PathToUnitMapping();
		}

		private static void InitPrirora12Paths(InitParameters initParameters)
		{
			PathInitialisation.Instance.BuildPrirora12Paths();
		}

		private static void EarlyInitPrirora12CentreSection(InitParameters initParameters)
		{
			Singleton<CentreSectionInitialisation>.Instance.BuildPrirora12CentreSection();
		}

		private static void CompleteInitPrirora12CentreSection(InitParameters initParameters)
		{
			Singleton<CentreSectionInitialisation>.Instance.CompletePrirora12PostPathCentreSectionInit();
		}

		private static void InitStaticPrirora12GuiFunctions(InitParameters initParameters)
		{
			Prirora12GuiFunctionsBuilder.BuildStaticFunctions();
		}

		private static void InitDynamicPrirora12Gui(InitParameters initParameters)
		{
			// Dynamic functions are built first, then the groups that name them, and then the
			// control group is assigned to the function group.
			Prirora12GuiFunctionsBuilder.BuildDynamicFunctions();

			new Prirora12DynamicGuiGroups().BuildGroups();

			Singleton<GroupManager>.Instance.Assign(Prirora12DynamicGuiGroups.DynamicPrirora12GuiControlGroupId, Prirora12DynamicGuiGroups.DynamicPrirora12GuiFunctionGroupId);
		}
		private static void InitPrirora12MeteringSettings(InitParameters parameters)
		{
			UsbAudioDeviceMetersInit.InitPrirora12MeterSettings();
		}

		private static void InitPrirora12MeterClearFunctions(InitParameters parameters)
		{
			// Adds peak and overload clear functions only for the Prirora12 regularities that
			// carry a meter.
			UsbAudioDeviceMetersInit.InitMeterPeakAndOverloadClearFunctions(UsbAudioDeviceType.Prirora12, Prirora12PathRegularityConfig.RegularitiesWithMeter);
		}

		private static void InitPrirora12TestFunctions(InitParameters parameters)
		{
			// Each pass, one per TestMode regularity index, adds an ActivateTileTestMode control
			// bound to the TILE_TEST_MODE coefficient at index i. It also adds boolean coefficient
			// functions with the short names PRC, TRP and BRN, stored in the memento file storage.
			foreach (Int32 i in AssignerRegularityHelper.AllRegulars(AssignerRegularity.TestMode))
			{
				new BoolCoefficientAssignerControl(new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.TILE_TEST_MODE), "ActivateTileTestMode", AssignerRegularity.TestMode, i);
				// PowerRailControl is given BoolValueEventArgs.True, and the trip and brownout
				// functions are given False.
				new BoolCoefficientGenericFunction("PowerRailControl", AssignerRegularity.TestMode, 1, 0, new String[] { "PRC" }, new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.POWER_RAIL_CONTROL), BoolValueEventArgs.True, GenericFunctionStorageClass.MementoFileStorage);
				new BoolCoefficientGenericFunction("Plus48vTrip", AssignerRegularity.TestMode, 1, 0, new String[] { "TRP" }, new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.PHANTOM_POWER_TRIP), BoolValueEventArgs.False, GenericFunctionStorageClass.MementoFileStorage);
				new BoolCoefficientGenericFunction("BrownoutTest", AssignerRegularity.TestMode, 1, 0, new String[] { "BRN" }, new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.BROWNOUT_TEST), BoolValueEventArgs.False, GenericFunctionStorageClass.MementoFileStorage);
			}

			// Device test commands are added once, after the loop.
			Singleton<DeviceTestCommandsManager>.Instance.AddDeviceTestCommands(new Prirora12DeviceTestCommands());
		}
		private static void InitPerProductDawFunctions(InitParameters parameters)
		{
			// Global (PerConsole) functions, as the surfaces' groups name them ("PluginMixer.Play",
			// "MidiCc.TcScrub", ...).
			new SelectableDawTransportFunctions("PluginMixer", AssignerRegularity.PerConsole, 0);
			// All three transport sets are global, at PerConsole regularity index 0, and differ
			// only in their name prefix.
			new SelectableDawTransportFunctions("Prirora12", AssignerRegularity.PerConsole, 0);
			new SelectableDawTransportFunctions("MidiCc", AssignerRegularity.PerConsole, 0);
			// The UF8's and UF1's "TransportMaster.Play", "Uf1TransportMaster.Play", ... of each port: the
			// port's own transport function (the DAW layer functions register them) or the transport
			// master layer's.
			TransportMasterWrapperFunctions.BuildFunctions(AssignerRegularity.Huge, "TransportMaster", NucleusXConfigFunctionsBuilder.TransportMasterFuncId);
			// The UF8 wrappers use Huge regularity and the UF1 wrappers use UfLayer, each keyed by
			// its own config builder's transport master function ID.
			TransportMasterWrapperFunctions.BuildFunctions(AssignerRegularity.UfLayer, "Uf1TransportMaster", Functions.UF1.Uf1ConfigFunctionsBuilder.TransportMasterFuncId);
			// The CC and program-change functions the MIDI CC sets (built with the NucleusX and UF1
			// config functions) point their controls at.
			MidiCcFunctionsBuilder.BuildFunctions();
		}

		/// <summary>
		/// Constructs PathInitialisation, which PathInitialisation.Instance is later used for, so
		/// this step has to precede the Prirora12 path steps.
		/// </summary>
		private static void InitAudioProductInfrastructure(InitParameters parameters)
		{
			new PathInitialisation();
			// The meter data manager is set up here, ahead of the Prirora12 meter settings and
			// clear functions in the dynamic section.
			UsbAudioDeviceMetersInit.InitialiseMeterDataManager();
		}

		#region Daw Control

		private static void InitDawControlManager(InitParameters parameters)
		{
			// The DAW control manager is created before its port configuration singleton is
			// initialised.
			new ControlRoomDawControlManager();
			Singleton<DawPortConfigurationFunctions>.Instance.Init();
		}

		private static void InitDawLayerFunctions(InitParameters parameters)
		{
			DawLayerFunctionCreator.Init();
			// The UF8 selection functions are built before the UF1 ones, both after
			// DawLayerFunctionCreator.Init.
			DawSelectionFunctionsInit.Uf8Init();
			DawSelectionFunctionsInit.Uf1Init();
		}

		private static void InitHuiLayerExtensions(InitParameters parameters)
		{
			// Each HUI extension is constructed and discarded, except HuiPluginEditor, which is
			// set up through a static Init.
			new HuiScribbles();
			new HuiFineMode();
			new HuiChannelViewMode();
			new HuiSendActiveFunctions();
			HuiPluginEditor.Init();
		}

		private static void InitPluginControllerFunctions(InitParameters parameters)
		{
			// The switch every channel strip plug-in's pan and fader forwarders select with (016
			// PluginManager): off shows the DAW's levels, on the plug-ins'.
			new ToggleSwitchFunction("PanAndFaderLevelSetToPlugins", AssignerRegularity.PerConsole, 0, 0,
				new[] { "PFLP", "Pan And Fader Level Set To Plugins" });

			// Host plug-in info, selected plug-in, solo managers and DAW host selection are
			// initialised in that order, after the toggle switch exists.
			PerDawHostPluginInfoManager.Init();
			Singleton<SelectedPlugin>.Instance.Init();
			PluginSoloManager.BuildSoloManagers();
			Singleton<PluginDawHostSelection>.Instance.Init();

			// The plug-in meter data stores are initialised last in this step.
			Singleton<PluginDataManager>.Instance.InitialiseMeterDataStores();
		}
		#endregion Daw Control

		#region Groups

		private static void CreateGroups(InitParameters initParameters)
		{
			ControlRoomGroupCreator.BuildGroups();
		}

		#endregion Groups

		#region Data

		private void CreateDataRoot(InitParameters initParameters)
		{
			// Define the version number of the ViewModel.
			Singleton<NotificationManager>.Instance.SetViewModelVersion(CurrentViewModelVersion);

			// Create the root object
			var dataRoot = new ControlRoomViewModel();

			// Register its path.  All other items in the tree will be be given paths beneath this root.
			dataRoot.RegisterElements(new VmPath(ControlRootViewModelPropertyNames.DataRoot));

			// Call load - this triggers the automatic creation of the rest of the tree
			dataRoot.Load();

			// The subscription holds a reference to dataRoot, which keeps the root reachable after
			// this method returns.
			GuiCommsStarter.LocalGuiConnectionLost += dataRoot.OnGuiConnectionLost;

			// Groups are assigned after Load, once the whole view model tree has been created.
			ControlRoomGroupCreator.AssignGroups();
		}

		private void CreatePluginMixerGuiManager(InitParameters initParameters)
		{
			new PluginMixerGuiManager();
		}

		private void CreateProtoBufManager(InitParameters initParameters)
		{
			new ProtoBufManager();
		}

		private void StartAcceptingConnections(InitParameters initParameters)
		{
			// GUI connections open before plug-in discovery starts, and DoBeginShutDownTasks stops
			// both in the same order.
			GuiCommsStarter.StartAcceptingConnections();
			PluginManager.Instance.StartPluginDiscovery();
		}

		#endregion Data

		private  void StartDeviceDetection(InitParameters initParameters)
		{
			// this is our late registration of FTDI.  We can't do this
			// in InitialiseDeviceNotification() because although the
			// processor is known we haven't picked up all the plugins yet.
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.RunningTasks, "Creating the device detector and tile manager.");
			// The FTDI detector is registered before detection starts, so the first scan includes
			// it.
			PriroraDeviceDetector.RegisterDeviceDetector(new FtdiDeviceDetector());
			var tileManager = new ControlRoomCoreTileManager();
			// OnTileDetected is subscribed before Initialise and StartManaging, so any tile
			// created during those calls still raises the handler.
			tileManager.TileCreated += OnTileDetected;
			tileManager.Initialise();
			tileManager.StartManaging();
			// Nothing works until this gets called and starts the HW
			// scanning and creating tiles for the first time.
			PriroraDeviceDetector.StartDetection();

			// Tile configuration is created after detection has started.
			new TileConfiguration();

			// These objects allow us to bypass the silly way that PRIRORANative manipulates the keyboard by
			// intercepting control code data from LASTSurface at the device and giving it to the OS.

			new KeyboardEmulationManager(tileManager);

			// The keyboard and mouse emulation managers both take the same tile manager.
			new MouseEmulationManager(tileManager);
			new MouseScrollAssignerFunction();
		}

		private void StartAudioDeviceDetection(InitParameters initParameters)
		{
			// this is our late registration of EvratixAudioDeviceManager.
			new EvratixAudioDeviceManager();

			// Driver version information is shown after the audio device manager is created and
			// before the driver manager is initialised.
			WindowsDriverVersionChecker.ShowVersionInformation();

			// Sets up the Nucleus or PRIRORA 12 as required and initialise capabilities.
			ControlRoomDriverManager.Initialise();
		}

		#region Screen Saver

		private void InitTileScreenSaverManager(InitParameters parameters)
		{
			// The screen saver functions are made before the monitor and manager that use them.
			TileScreenSaverFunctions.MakeFunctions();

			PriroraAssert.Assert(Options.Options.SupportsTileScreenSaver, "Attempting to create TileScreenSaverMonitor when TileScreenSaver not enabled");
			// The monitor counts input inactivity from TileInput.InputInactivityCounter for the
			// Local source, and the reference is discarded.
			_ = new TileScreenSaverMonitor(TileInput.InputInactivityCounter, HibernationSource.Local);

			InputManager<TileScreenSaverState> tileScreenSaverManager = new TileScreenSaverManager();
			const HibernationSource updatingSource = HibernationSource.Local;
			// With the Local source the ID is "InputMonitor.Local.TileScreenSaverState" at System
			// regularity.
			var inputMonitorId = new FunctionId($"InputMonitor.{updatingSource}.TileScreenSaverState", AssignerRegularity.System);
			tileScreenSaverManager.RegisterInputMonitor(inputMonitorId, updatingSource, AssignerFunctionLocation.Application);
		}

		#endregion Screen Saver

		#region Surface Hibernation

		private void InitSurfaceHibernationManager(InitParameters parameters)
		{
			// Hibernation follows the same order as the screen saver: functions, then the monitor,
			// then the manager and its input monitor.
			HibernationFunctions.MakeFunctions();

			PriroraAssert.Assert(Options.Options.SupportsSurfaceHibernation, "Attempting to create HibernationInputMonitor when SurfaceHibernation not enabled");
			_ = new HibernationInputMonitor(TileInput.InputInactivityCounter, HibernationSource.Local);

			InputManager<HibernationState> hibernationManager = new SurfaceHibernationManager();
			const HibernationSource updatingSource = HibernationSource.Local;
			// With the Local source the ID is "InputMonitor.Local.HibernationState".
			var inputMonitorId = new FunctionId($"InputMonitor.{updatingSource}.HibernationState", AssignerRegularity.System);
			hibernationManager.RegisterInputMonitor(inputMonitorId, updatingSource, AssignerFunctionLocation.Application);
		}

		#endregion Surface Hibernation

		#region Virtual MIDI

		private void InitVirtualMidi(InitParameters initParameters)
		{
			// Picks the port type for the platform, and every type is created in PollOnly mode.
			switch (ProcessUtil.SoftwarePlatform)
			{
				case SoftwarePlatform.Windows:
				{
					Singleton<VirtualMidiPortManager>.Instance.SetVirtualMidiPortCreator((label, port, portInhibitor)
						=> new TeVirtualMidiPort(label, port, portInhibitor, MidiPortMode.PollOnly));
					break;
				}

				case SoftwarePlatform.MacOS:
				{
					Singleton<VirtualMidiPortManager>.Instance.SetVirtualMidiPortCreator((label, port, portInhibitor)
						=> new MacVirtualMidiPort(label, port, portInhibitor, MidiPortMode.PollOnly));
					break;
				}

				case SoftwarePlatform.Linux:
				// Linux and the test platform share the mock port.
				case SoftwarePlatform.Test:
				{
					Singleton<VirtualMidiPortManager>.Instance.SetVirtualMidiPortCreator((label, port, portInhibitor)
						=> new MockVirtualMidiPort(label, port, portInhibitor, MidiPortMode.PollOnly));
					break;
				}

				default:
					// Any other platform throws before ports are created, which ends this init
					// step.
					throw new InvalidOperationException($"Unhandled application software platform ({ProcessUtil.SoftwarePlatform}).");
			}
			try
			{
				// Ports are created only after a creator has been set, each through the same
				// VirtualMidiPortModeInhibitor.
				Singleton<VirtualMidiPortManager>.Instance.CreateVirtualMidiPorts(new VirtualMidiPortModeInhibitor());
			}
			catch (TypeInitializationException)
			{
				// Fails on assembly load on non-Windows DAW PCs due to missing TeVirtualMIDI "virtualMIDISDK.dll", which should instead be
				// replaced by an equivalent Mac (or other?) VirtualMidiPort implementation
				Debug.Assert(ProcessUtil.SoftwarePlatform != SoftwarePlatform.Windows);
			}
		}

		#endregion Virtual MIDI

		private void ApplyDawConfiguration(InitParameters initParameters)
		{
			// Applies port settings from init values to the singleton set up in
			// InitDawControlManager.
			Singleton<DawPortConfigurationFunctions>.Instance.ConfigurePortsFromInitValues();
		}

		#region Application Events

		protected override void DoEndInitTasks(Object sender, EventArgs eventArgs)
		{
			// End-of-init work here is limited to a trace line.
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoEndInitTasks");
		}

		// Triggered by the SEVERITY command
		protected override void DoSuspendTasks(Object sender, EventArgs eventArgs)
		{
			// Suspend, resume, lock and unlock each call the base first and then trace.
			base.DoSuspendTasks(sender, eventArgs);
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoSuspendTasks");
		}

		protected override void DoResumeTasks(Object sender, EventArgs eventArgs)
		{
			base.DoResumeTasks(sender, eventArgs);
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoResumeTasks");
		}

		// Triggered by a watchdog in Severity when the GC thread stops kicking the watchdog
		protected override void DoLockTasks(Object sender, EventArgs eventArgs)
		{
			base.DoLockTasks(sender, eventArgs);
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoLockTasks");
		}

		protected override void DoUnlockTasks(Object sender, EventArgs eventArgs)
		{
			base.DoUnlockTasks(sender, eventArgs);
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoUnlockTasks");
		}

		protected override void DoAboutToBeginShutdownTasks(Object sender, EventArgs eventArgs)
		{
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoBeginShutDownTasks: #### DUMP STACK AT SHUTDOWN BEGINS.. ####");
			// The stack dump runs before the base shutdown work, so it shows threads as they were
			// when shutdown was requested.
			CoreListThreads.DumpStackToTerminal();
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, "PriroraControlRoomApp.DoBeginShutDownTasks: #### DUMP STACK AT SHUTDOWN ENDS... ####");

			base.DoAboutToBeginShutdownTasks(sender, eventArgs);
		}

		protected override void DoBeginShutDownTasks(Object sender, EventArgs eventArgs)
		{
			base.DoBeginShutDownTasks(sender, eventArgs);
			// The as-cast gives null for any other argument type, and the trace then reports
			// "Unknown".
			var shutdownEventArgs = eventArgs as InformShuttingDownEventArgs;
			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, $"PriroraControlRoomApp.DoBeginShutDownTasks: Shutdown Source {shutdownEventArgs?.ShutDownSource.ToString() ?? "Unknown"}");

			// Stops GUI connections and plug-in discovery, which StartAcceptingConnections began.
			GuiCommsStarter.StopConnecting();
			PluginManager.Instance.StopPluginDiscovery();
		}

		protected override void DoShutDownTasks(Object sender, EventArgs eventArgs)
		{
			// Falls back to NormalUserShutdown when the arguments carry no shutdown source.
			var shutDownSource = ShutdownSource.NormalUserShutdown;
			if (eventArgs is InformShuttingDownEventArgs shutdownEventArgs) shutDownSource = shutdownEventArgs.ShutDownSource;
			// The source is reported and traced before the base shutdown tasks run.
			InformBeginShuttingDown(shutDownSource);

			s_trace.TraceEvent(TraceEventType.Information, (Int32)RingMarkerEvent.Comment, $"PriroraControlRoomApp.DoShutDownTasks: Shutdown Source {shutDownSource}");

			base.DoShutDownTasks(sender, eventArgs);
		}

		#endregion Application Events
	}
}
