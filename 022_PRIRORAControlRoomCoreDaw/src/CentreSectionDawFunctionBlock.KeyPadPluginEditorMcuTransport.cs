/*
 * Builds and stores the assigner functions for four centre-section control areas: the HUI keypad,
 * the HUI function keys F1 to F8, the HUI plug-in editor area, and the Mackie Control transport
 * keys. Each creator method pairs a FunctionId with a DawControlMessage and a set of legends, then
 * passes the function to StoreAssignerFunction along with an LED colour. The FunctionId combines a
 * name with the caller's regularity and regular values, and its last argument is always 0. Legends
 * come either from the class's s_ legend fields or from DawCommandLegends.LookUpLegends for the
 * same message the control sends. The plug-in editor method also links auto-write state functions
 * to the pot LED switches and, on a DAW's first port only, adds scroll wrapper functions. The
 * transport method registers the Cycle id with a shared singleton register.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;
using PRIRORA.ControlRoomCore.Daw.Init;

namespace PRIRORA.ControlRoomCore.Daw
{
    public partial class CentreSectionDawFunctionBlock : PerPortDawAssignerFunctionBlock
    {
        #region Hui Keypad Area

        /// <summary>
        /// Stores 18 keypad switch functions: plus, minus, clear, equals, slash, asterisk, enter,
        /// point and the digits zero to nine. All of them share the caller's regularity and
        /// regular, so the name string is the only part of each FunctionId that tells them apart.
        /// Every function is built with the same two true flags and stored with LedColourType.Off.
        /// </summary>
        private void CreateHuiKeyPadAreaFunctions(AssignerRegularity regularity, int regular)
        {
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadPlus", regularity, regular, 0),
                s_keypadPlusLegends, DawControlMessage.PLUS,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadMinus", regularity, regular, 0),
                s_keypadMinusLegends, DawControlMessage.MINUS,
                true, true),
                LedColourType.Off);

            // The id name, the legend field and the message are spelled differently here
            // (KeypadClear, s_keypadClrLegends, CLR). Renaming one of them does not change the
            // others, so all three must be kept matched by hand.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadClear", regularity, regular, 0),
                s_keypadClrLegends, DawControlMessage.CLR,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadEquals", regularity, regular, 0),
                s_keypadEqualsLegends, DawControlMessage.EQUALS,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadSlash", regularity, regular, 0),
                s_keypadSlashLegends, DawControlMessage.SLASH,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadAsterisk", regularity, regular, 0),
                s_keypadAsteriskLegends, DawControlMessage.ASTERISK,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadEnter", regularity, regular, 0),
                s_keypadEnterLegends, DawControlMessage.ENTER,
                true, true),
                LedColourType.Off);

            // Here the name is KeypadPoint, but the legend field and the message use Dot/DOT.
            // Anything that looks this function up must use "KeypadPoint".
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadPoint", regularity, regular, 0),
                s_keypadDotLegends, DawControlMessage.DOT,
                true, true),
                LedColourType.Off);

            // The digit keys run from zero to nine. Each pairs its own legend field with the
            // matching digit message, for example KeypadSeven with s_keypadSevenLegends and SEVEN.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadZero", regularity, regular, 0),
                s_keypadZeroLegends, DawControlMessage.ZERO,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadOne", regularity, regular, 0),
                s_keypadOneLegends, DawControlMessage.ONE,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadTwo", regularity, regular, 0),
                s_keypadTwoLegends, DawControlMessage.TWO,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadThree", regularity, regular, 0),
                s_keypadThreeLegends, DawControlMessage.THREE,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadFour", regularity, regular, 0),
                s_keypadFourLegends, DawControlMessage.FOUR,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadFive", regularity, regular, 0),
                s_keypadFiveLegends, DawControlMessage.FIVE,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadSix", regularity, regular, 0),
                s_keypadSixLegends, DawControlMessage.SIX,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadSeven", regularity, regular, 0),
                s_keypadSevenLegends, DawControlMessage.SEVEN,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadEight", regularity, regular, 0),
                s_keypadEightLegends, DawControlMessage.EIGHT,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("KeypadNine", regularity, regular, 0),
                s_keypadNineLegends, DawControlMessage.NINE,
                true, true),
                LedColourType.Off);
        }

        #endregion

        #region Hui Function Key Area

        /// <summary>
        /// Stores eight switch functions for the function keys. Unlike the keypad, the legends are
        /// not held in fields; they are looked up from the same DawControlMessage that each key
        /// sends, so a key's label always comes from its own command.
        /// </summary>
        private void CreateFunctionKeyFunctions(AssignerRegularity regularity, int regular)
        {
            // All eight lookups run before any function is stored. Each lookup uses the same FN_Fx
            // message that is passed to the matching constructor below, so F1 gets the legends of
            // FN_F1, and so on.
            var f1Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F1);
            var f2Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F2);
            var f3Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F3);
            var f4Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F4);
            var f5Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F5);
            var f6Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F6);
            var f7Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F7);
            var f8Legends = DawCommandLegends.LookUpLegends(DawControlMessage.FN_F8);

            // These ids are the bare names "F1" to "F8", with no area prefix. Other code has to
            // match these exact strings to find the keys.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F1", regularity, regular, 0),
                f1Legends, DawControlMessage.FN_F1,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F2", regularity, regular, 0),
                f2Legends, DawControlMessage.FN_F2,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F3", regularity, regular, 0),
                f3Legends, DawControlMessage.FN_F3,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F4", regularity, regular, 0),
                f4Legends, DawControlMessage.FN_F4,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F5", regularity, regular, 0),
                f5Legends, DawControlMessage.FN_F5,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F6", regularity, regular, 0),
                f6Legends, DawControlMessage.FN_F6,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F7", regularity, regular, 0),
                f7Legends, DawControlMessage.FN_F7,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("F8", regularity, regular, 0),
                f8Legends, DawControlMessage.FN_F8,
                true, true),
                LedColourType.Off);
        }

        #endregion

        #region Hui Plug-In Editor Area

        /// <summary>
        /// Stores the plug-in editor controls: four encoders, four pot LED switches with linked
        /// auto-write state functions, four select switches, the assign, compare, bypass and
        /// insert-param switches, and a scroll encoder. The isFirstPortInDaw flag decides whether
        /// scroll wrapper functions are also built around that encoder.
        /// </summary>
        private void CreateHuiPluginEditorAreaFunctions(AssignerRegularity regularity, int regular, bool isFirstPortInDaw)
        {
            // The encoders are built without the two boolean flags that the switch functions take.
            // They are stored with LedColourType.Off, like the switches.
            StoreAssignerFunction(new EncoderDawAssignerFunction(
                new FunctionId("PluginVPot1", regularity, regular, 0),
                s_csPluginVPot1Legends,
                DawControlMessage.PLUGIN_VPOT_1),
                LedColourType.Off);

            StoreAssignerFunction(new EncoderDawAssignerFunction(
                new FunctionId("PluginVPot2", regularity, regular, 0),
                s_csPluginVPot2Legends,
                DawControlMessage.PLUGIN_VPOT_2),
                LedColourType.Off);
            StoreAssignerFunction(new EncoderDawAssignerFunction(
                new FunctionId("PluginVPot3", regularity, regular, 0),
                s_csPluginVPot3Legends,
                DawControlMessage.PLUGIN_VPOT_3),
                LedColourType.Off);
            StoreAssignerFunction(new EncoderDawAssignerFunction(
                new FunctionId("PluginVPot4", regularity, regular, 0),
                s_csPluginVPot4Legends,
                DawControlMessage.PLUGIN_VPOT_4),
                LedColourType.Off);

            // The counter starts at 1 so that the generated names match the message order. On the
            // second pass, for example, the message is PLUGIN_VPOT_LED_2 and the counter is 2,
            // which gives "PluginVPotLed2" and "PluginAutoWrite2". The counter goes up at the end
            // of each pass.
            int pluginVPotNo = 1;
            foreach (var message in new[]
            {
                DawControlMessage.PLUGIN_VPOT_LED_1,
                DawControlMessage.PLUGIN_VPOT_LED_2,
                DawControlMessage.PLUGIN_VPOT_LED_3,
                DawControlMessage.PLUGIN_VPOT_LED_4,
            })
            {
                // The switch is kept in a local because its Id is needed again after it is stored.
                // Its legends are looked up from the same LED message that it sends.
                var autoWriteFunction = new SwitchLedDawAssignerFunction(
                    new FunctionId($"PluginVPotLed{pluginVPotNo}", regularity, regular, 0),
                    DawCommandLegends.LookUpLegends(message),
                    message,
                    true, true);
                StoreAssignerFunction(autoWriteFunction, LedColourType.Off);

                // The auto-write state function gets its own name but reuses regularity and
                // regular, and it takes the LED switch's Id so the two are tied together. It is
                // not passed to StoreAssignerFunction here, and no reference to it is kept in this
                // method.
                new HuiPluginEditor.HuiPluginModeAutoWriteStateAssignerFunction($"PluginAutoWrite{pluginVPotNo}",
                    regularity, regular, autoWriteFunction.Id);

                pluginVPotNo++;
            }

            // Each of the four select switches pairs its own legend field with the matching
            // PLUGIN_SEL message.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginSel1", regularity, regular, 0),
                s_csPluginSel1Legends,
                DawControlMessage.PLUGIN_SEL_1,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginSel2", regularity, regular, 0),
                s_csPluginSel2Legends,
                DawControlMessage.PLUGIN_SEL_2,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginSel3", regularity, regular, 0),
                s_csPluginSel3Legends,
                DawControlMessage.PLUGIN_SEL_3,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginSel4", regularity, regular, 0),
                s_csPluginSel4Legends,
                DawControlMessage.PLUGIN_SEL_4,
                true, true),
                LedColourType.Off);


            // The assign, compare, bypass and insert-param switches follow the same pattern as the
            // select switches. They use the s_csPlugin legend fields and are stored with
            // LedColourType.Off.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginAssign", regularity, regular, 0),
                s_csPluginAssignLegends,
                DawControlMessage.PLUGIN_ASSIGN,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginCompare", regularity, regular, 0),
                s_csPluginCompareLegends,
                DawControlMessage.PLUGIN_COMPARE,
                true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginBypass", regularity, regular, 0),
                s_csPluginBypassLegends,
                DawControlMessage.PLUGIN_BYPASS,
                true, true),
                LedColourType.Off);

            // The id name says InsertParam, but the legend field is s_csPluginInsertLegends. Keep
            // both in mind when searching for this control.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("PluginInsertParam", regularity, regular, 0),
                s_csPluginInsertLegends,
                DawControlMessage.PLUGIN_INSERT_PARAM,
                true, true),
                LedColourType.Off);

            // The scroll encoder is kept in a local, not built inline, because the first-port
            // branch below wraps this same instance.
            var pluginScrollFunction = new EncoderDawAssignerFunction(
                new FunctionId("PluginScroll", regularity, regular, 0),
                s_csPluginScrollLegends,
                DawControlMessage.PLUGIN_NAME_SCROLL);

            // This is the only function in this file stored with LedColourType.Scroll. Every other
            // function here is stored with LedColourType.Off.
            StoreAssignerFunction(pluginScrollFunction, LedColourType.Scroll);

            // Every port stores its own scroll encoder, but only the DAW's first port builds the
            // scroll wrappers. On the other ports, the encoder is stored without wrappers.
            if (isFirstPortInDaw)
            {
                // The editor functions object is built from regular alone, not regularity. The
                // wrappers are then created around this port's scroll encoder through its
                // ParamPageFunctions.
                var csf = new HuiPluginEditor.ControlRoomCorePluginEditorFunctions(regular);
                csf.Functions.ParamPageFunctions.CreateScrollWrapperFunctions(pluginScrollFunction);
            }
        }

        #endregion

        #region Mackie Control Transport

        /// <summary>
        /// Stores five Mackie Control transport switches: cycle, drop, replace, click and solo.
        /// Their legends are looked up from the same message each switch sends. Of the five, only
        /// Cycle is also registered with the shared DawTransportFunctionsRegister.
        /// </summary>
        private void CreateMcuTransportFunctions(AssignerRegularity regularity, int regular)
        {
            var cycleLegends = DawCommandLegends.LookUpLegends(DawControlMessage.MC_CYCLE);
            var dropLegends = DawCommandLegends.LookUpLegends(DawControlMessage.MC_DROP);
            var replaceLegends = DawCommandLegends.LookUpLegends(DawControlMessage.MC_REPLACE);
            var clickLegends = DawCommandLegends.LookUpLegends(DawControlMessage.MC_CLICK);
            var soloLegends = DawCommandLegends.LookUpLegends(DawControlMessage.MC_SOLO);

            // Cycle is built through named locals rather than inline, because its Id has to be
            // read after the function is stored so it can be registered.
            var targetAddress = new FunctionId("Cycle", regularity, regular, 0);
            var value = new SwitchLedDawAssignerFunction(
                targetAddress,
                cycleLegends,
                DawControlMessage.MC_CYCLE,
                true,
                true);

            StoreAssignerFunction(value, LedColourType.Off);
            // The Cycle function's Id is registered with the process-wide singleton register after
            // the function is stored. Each call of this method registers another id, one for each
            // regular value it is called with.
            Singleton<DawTransportFunctionsRegister>.Instance.RegisterTransportFunctionId(value.Id);

            // Drop, Replace, Click and Solo are stored like the other switches but are not
            // registered with the transport register. Only the Cycle id reaches it from this
            // method.
            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("Drop", regularity, regular, 0),
                    dropLegends,
                    DawControlMessage.MC_DROP,
                    true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("Replace", regularity, regular, 0),
                    replaceLegends,
                    DawControlMessage.MC_REPLACE,
                    true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("Click", regularity, regular, 0),
                    clickLegends,
                    DawControlMessage.MC_CLICK,
                    true, true),
                LedColourType.Off);

            StoreAssignerFunction(new SwitchLedDawAssignerFunction(
                new FunctionId("Solo", regularity, regular, 0),
                    soloLegends,
                    DawControlMessage.MC_SOLO,
                    true, true),
                LedColourType.Off);
        }

        #endregion
    }
}
