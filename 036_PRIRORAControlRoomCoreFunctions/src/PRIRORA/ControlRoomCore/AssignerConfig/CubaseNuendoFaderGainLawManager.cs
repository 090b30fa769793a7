/*
 * Gives each DAW layer a stored switch that sets a Nuendo fader gain law on the first virtual MIDI
 * port of that layer. Each layer has two automatic controls that both call UpdateFaderGainLaw. One
 * follows the switch and the other follows the port's configured protocol, and each supplies the
 * value the other lacks. The setting is sent only to an MCU protocol handler and only for Nuendo.
 */
using System.Linq;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class CubaseNuendoFaderGainLawManager
    {
        public CubaseNuendoFaderGainLawManager() // Constructor
        {
            // The switches are kept in the file of the UF8 layers' other settings.
            GenericFunctionLib.GenericStorageLib.MementoFileStorageFileIdMap.RegisterDefaultFileIdForRegularity(AssignerRegularity.DawLayer, FileStorageFileId.LayoutsAndTilesConfigFile);
            foreach (var layer in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawLayer))
            {
                // Only the first port of the layer's range is used, so the other ports in that
                // range are not affected by this switch.
                var port = LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForDaw(layer).First();

                var function = new SwitchBoolGenericFunction(
                    functionName: "CubaseNuendoSetToTwelveDb",
                    regularity: AssignerRegularity.DawLayer,
                    regular: layer,
                    index: 0,
                    legends: new string[]
                    {
                        "CNDB",
                        "Cubase Nuendo +12dB",
                    },
                    initValue: false,
                    storageClass: GenericFunctionStorageClass.MementoFile,
                    groupingClass: GenericFunctionGroupingClass.AutoAdd
                );

                var overrideController = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic);
                // Fires when the switch display changes, and e carries its LED state. The DAW type
                // is always passed as Nuendo, so for switch changes only the handler check can
                // stop the update.
                overrideController.DisplayChanged += (_, e) =>
                {
                    UpdateFaderGainLaw(port, e, EnumValueEventArgs<DawType>.GetEnumValueEventArgs(DawType.Nuendo));
                };
                Assigner.TheAssigner.AssignById(overrideController, function.GenericAssignerFunction.Id);

                var followOverrideController = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic);
                followOverrideController.DisplayChanged += (_, e) =>
                {
                    // Fires when the port's configured protocol changes. The switch's current
                    // value becomes LED On or Off, and e is passed as the DAW type. Example: the
                    // protocol becomes Nuendo while the switch is true, which calls
                    // SetDawFaderGainLaw(Nuendo, true); any other protocol sends nothing.
                    UpdateFaderGainLaw(port, function.CurrentBoolValue.BoolValue ? LedValueEventArgs.On : LedValueEventArgs.Off, e);
                };
                Assigner.TheAssigner.AssignById(followOverrideController, new FunctionId("DawPortConfiguredProtocol", AssignerRegularity.DawPort, port, 0));
            }
        }

        private void UpdateFaderGainLaw(int port, ValueEventArgs e, ValueEventArgs d)
        {
            // both must be not null
            if (e == null || d == null)
                return;
            var iface = DawControlManager.TheDawControlManager.GetDawControlInterface(port);
            // Each guard returns silently. A missing interface, a non-MCU handler, a non-LED value
            // or a non-DawType value all leave the gain law unchanged.
            if (!(iface?.DawProtocolHandler is McuProtocolHandler handler))
                return;
            if (!(e is LedValueEventArgs ledValueEventArgs))
                return;
            if (!(d is EnumValueEventArgs<DawType> dawTypeValueEventArgs))
                return;
            if (dawTypeValueEventArgs.EnumValue != DawType.Nuendo)
                return;
            handler.SetDawFaderGainLaw(new DawFaderGainLaw(DawType.Nuendo, ledValueEventArgs.LedStatus == LedStatus.On));
        }
    }
}
