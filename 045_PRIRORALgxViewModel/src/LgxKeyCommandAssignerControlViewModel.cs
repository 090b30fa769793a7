/*
 * Converts lists of keyboard shortcuts between the GUI's KeyCommand form, which has JUCE modifier
 * flags and separate PC and Mac scan codes, and the HID key commands the control exchanges. GUI
 * edits to KeyCommandArray are translated to HID and sent, while display events are translated
 * back and stored. A scan code of -1 means no code in both directions, and a HID key code of
 * NoError stands for a command without a key. Conversion failures are traced as warnings: outgoing
 * commands that fail are left out of the sent list, while incoming ones keep their modifiers with
 * -1 scan codes.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.LgxProperties;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.LgxViewModel
{
    public class LgxKeyCommandAssignerControlViewModel : LgxAssignerControlViewModel
    {
        /// <summary>
        /// Shared by all instances; its Warning level lets the conversion warnings traced below
        /// through.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LgxKeyCommandAssignerControlViewModel), SourceLevels.Warning);
        protected LgxKeyCommandArray KeyCommandArray { get; }

        public LgxKeyCommandAssignerControlViewModel()
        {
            AddProperty(KeyCommandArray = new LgxKeyCommandArray(), nameof(KeyCommandArray));
            KeyCommandArray.RequestSetDelegate += SetKeyCommandList;
        }

        protected void SetKeyCommandList(KeyCommand[] newValue)
        {
            // The array itself must not be null, but null entries are skipped before conversion
            // and failed conversions after it, so three entries with one null and one
            // unconvertible send a single HID command.
            PriroraAssert.Assert(newValue != null);

            // converting JUCE commands to HID commands
            EventAssignerControl?.Send( new KeyCommandValueEventArgs(
                                                                    newValue
                                                                        .Where(curKeyCommand => curKeyCommand != null)
                                                                        .Select(ConvertKeyCommandToHidKeyCommand)
                                                                        .Where(curHidKeyCommand => curHidKeyCommand != null)
                                                                        .ToList()));
        }

        private HidKeyCommand ConvertKeyCommandToHidKeyCommand(KeyCommand keyCommand)
        {
            // convert juce modifiers to HID equivalents
            HidKeyboardModifierKeys newModifiers = JuceModifierKeysToUsbHidModifierKeys.GetUsbHidModifiersFromJuceModifiers(keyCommand.Modifiers);

            // convert juce scan code(s) in to hid equivalent(s).

            HidKeyboardKeyCode hidKey = default;
            // Becomes true either for a keyless command or when the chosen scan-code lookup
            // succeeds.
            bool success = false;
            // With both codes -1 the command has no key; it maps to NoError and counts as success,
            // so a modifier-only shortcut survives conversion.
            if( keyCommand.PcScanCode == -1 && keyCommand.MacScanCode == -1)
            {
                hidKey = HidKeyboardKeyCode.NoError;
                success = true;
            }
            else if (keyCommand.MacScanCode != -1 && (keyCommand.PcScanCode == -1 || ProcessUtil.SoftwarePlatform == SoftwarePlatform.MacOS))
            {
                // the Mac key code is used when there is no PC code or when running on Mac
                success = ScanCodeToHidKeyCode.GetHidKeyCodeFromMacScanCode(keyCommand.MacScanCode, out hidKey);
            }
            else
            {
                // Reached when there is a PC code and either no Mac code or the platform is not
                // MacOS; a command with both codes therefore uses the Mac code only when running
                // on MacOS.
                success = ScanCodeToHidKeyCode.GetHidKeyCodeFromPcScanCode(keyCommand.PcScanCode, out hidKey);
            }

  

            // A null return is filtered out by SetKeyCommandList rather than sent.
            if (success)
            {
                return new HidKeyCommand(newModifiers, hidKey);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, "Failed to convert KeyCommand {0} into a HIDKeyCommand.", keyCommand);
                return null;
            }
        }

        private KeyCommand ConvertHidKeyCommandToKeyCommand(HidKeyCommand hidKeyCommand)
        {
            // first convert modifiers
            int newJuceModifiers = JuceModifierKeysToUsbHidModifierKeys.GetJuceModifiersFromUsbHidModifiers(hidKeyCommand.Modifiers);

            // These stay -1 when the HID key is NoError, matching the keyless case of the forward
            // conversion.
            int newPcScanCode = -1;
            int newMacScanCode = -1;

            // second translate pc/mac scan code.
            if (hidKeyCommand.HidKeyCode != HidKeyboardKeyCode.NoError)
            {
                // The out value is reset to -1 on failure so a failed lookup never leaves a
                // partial code behind.
                if (!ScanCodeToHidKeyCode.GetPcScanCodeFromHidKeyCode(hidKeyCommand.HidKeyCode, out newPcScanCode))
                {
                    newPcScanCode = -1;
                    s_trace.TraceEvent(TraceEventType.Warning, "Failed to convert HidKeyCommand {0} into a PC ScanCode", hidKeyCommand.HidKeyCode);
                }

                // The two lookups are independent, so one can fail while the other succeeds,
                // giving a command with only one usable scan code.
                if (!ScanCodeToHidKeyCode.GetMacScanCodeFromHidKeyCode(hidKeyCommand.HidKeyCode, out newMacScanCode))
                {
                    newMacScanCode = -1;
                    s_trace.TraceEvent(TraceEventType.Warning, "Failed to convert HidKeyCommand {0} into a Mac ScanCode", hidKeyCommand.HidKeyCode);
                }
            }

            // finally return.
            return new KeyCommand(newJuceModifiers, newMacScanCode, newPcScanCode);
        }



        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is KeyCommandValueEventArgs keyArgs)
            {
                // Unlike the outgoing direction, every entry is kept even when its scan codes
                // could not be converted.
                var keyCommandArray = keyArgs.HidKeyCommandArrayValue.Select(ConvertHidKeyCommandToKeyCommand).ToArray();
                KeyCommandArray.SetValue(keyCommandArray);
            }
        }
    }
}
