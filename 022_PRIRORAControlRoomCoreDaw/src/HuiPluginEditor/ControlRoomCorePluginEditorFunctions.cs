/*
 * Sets up the plugin editor functions for one DAW control MIDI port. It creates the
 * PluginEditorFunctions object with the two name lengths, then registers a HuiPluginMode activator
 * for each of two regularities, keyed by the port's layer. It then hooks a scroll selector, slot
 * access functions and two message splitters onto that object's slot access, scribble processor
 * and special message function. Last, a display disabler drives a port-keyed LED function from the
 * upper scribble mode.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.ScribbleLocations;
using PRIRORA.DawControlAssigner.HuiPluginEditor;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
    public class ControlRoomCorePluginEditorFunctions
    {
        /// <summary>
        /// Name lengths passed to PluginEditorFunctions: 16 characters for the long plugin name and
        /// 15 for the short one.
        /// </summary>
        private const int LongPluginNameLenth = 16;
        private const int ShortPluginNameLength = 15;

        public PluginEditorFunctions Functions { get; }

        public ControlRoomCorePluginEditorFunctions(int port)
        {
            Functions = new PluginEditorFunctions(port, LongPluginNameLenth, ShortPluginNameLength);
            // The layer number becomes the regular of the layer-wide functions below, while the
            // port number itself keys the parameter mode function at the end.
            var daw = LayerToVirtualMidiPortMapper.GetLayerForVirtualMidiPort(port);

            // Each regularity gets its own HuiPluginMode activator, plus the extra functions that
            // belong to it: the scroll selector and the 4×19 splitter for
            // PluginVPotAutomationControl, and slot access with the 4×17 splitter for PerUf8Layer.
            foreach (var functionRegularity in new[]
                                               {
                                                   AssignerRegularity.PerUf8Layer,
                                                   AssignerRegularity.PluginVPotAutomationControl
                                               })
            {
                Functions.AddPluginEditorActivator(
                                                   new FunctionId(
                                                                  nameof(HuiPluginModeFunctionFactory
                                                                                 .HuiPluginMode),
                                                                  functionRegularity, daw));

                if (functionRegularity == AssignerRegularity.PluginVPotAutomationControl)
                {
                    // The scroll selector presses the insert switch of the port's first channel
                    // regular; First throws if the port has no channel regulars.
                    var anyChanReg = RegularityUtils
                                    .GetPerDawChanRegularsForDawControlMidiPort(port)
                                    .First();
                    new PluginInsertsScrollSelector("Uf1HuiPluginEditor",
                                                    AssignerRegularity.PluginVPotAutomationControl,
                                                    daw, Functions.SlotAccess,
                                                    Functions.ScribbleProcessor,
                                                    new FunctionId(
                                                                   "Insert.SinglePressSwitch",
                                                                   AssignerRegularity.PerDawChannel,
                                                                   anyChanReg));
                    // Fixed-width split of the special message over 4 scribbles of 19 characters
                    // each.
                    new Uf1HuiPluginEditorMessageSplitter("Uf1HuiPluginEditorSpecialMessage",
                                                          AssignerRegularity
                                                             .PluginVPotAutomationControl,
                                                          daw, 4, 19,
                                                          Functions.ScribbleFunctions
                                                                   .SpecialMessageStringFunctionId);
                }

                if (functionRegularity == AssignerRegularity.PerUf8Layer)
                {
                    new PluginSlotAccessFunctions(port, Functions, LedColourType.Blue);
                    // Word-wrapped split of the special message over 4 scribbles of up to 17
                    // characters each.
                    new Uf8HuiPluginEditorMessageSplitter("Uf8HuiPluginEditorSpecialMessage",
                                                          AssignerRegularity
                                                             .PerUf8Layer, daw, 4,
                                                          17,
                                                          Functions.ScribbleFunctions
                                                                   .SpecialMessageStringFunctionId);
                }
            }

            // LED function, keyed by the port, that the disabler turns on while the upper scribble
            // is waiting for DAW parameters.
            var paramModeFuncId = new FunctionId("HuiParamModeWaitingForDawData"
                                               , AssignerRegularity
                                                    .HuiParameterModeManageSelectedTrackIsPluginControl
                                               , port);
            new ParamModeDisplayDisabler(paramModeFuncId, Functions.ScribbleProcessor);
        }
    }
}
