/*
 * Builds the assignable controls for one MIDI CC number on one MIDI channel of one port. A generic
 * function holds the CC value and sends it. Two front ends, a switch and a real-valued control,
 * write to it, and any value reported by the generic function is echoed back to both. A persisted
 * colour setting and a persisted text label are also created, and their callbacks restyle both
 * front ends. The constructor applies the current colour and label once at the end, so the front
 * ends start with the stored settings.
 */
using PRIRORA.GenericFunctionLib;

using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.Functions;
using PRIRORA.ControlRoomCore.Constants;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.ControlRoomCore.Functions.Common;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    public class MidiCcFunctions
    {
        /// <summary>
        /// Switch front end; together with the real-valued one below it receives the same value
        /// updates, legends and colour.
        /// </summary>
        private readonly MidiCcSwitchFunction m_midiCcSwitchFunction;
        private readonly MidiCcIntRealFunction m_midiCcIntRealFunction;
        /// <summary>
        /// Kept so that a blank custom label can fall back to "CC n" for this CC number.
        /// </summary>
        private readonly int m_defaultMidiCcNumber;
        private readonly TextLabelConfigFunction m_midiCcLabelConfigFunction;

        public MidiCcFunctions(string functionName, int portRegular, int midiCc, int midiChannel)
        {
            m_defaultMidiCcNumber = midiCc;
            // Value range is 0 to 127, the full 7-bit MIDI CC range. Value changes from this
            // function are fanned out to both front ends through UpdateMidiCcValues.
            MidiCcConfigIntRealGenericFunction midiCcGenericFunction = new MidiCcConfigIntRealGenericFunction(
                functionName,
                AssignerRegularity.Midi,
                portRegular,
                0,
                portRegular,
                midiChannel,
                midiCc,
                new [] {"GFCC"},
                0,
                0,
                127,
                FileStorageFileId.State,
                UpdateMidiCcValues);
            // Both front ends forward user input straight to the generic function. The lambdas
            // capture the local variable, so the generic function is reached without being stored
            // in a field.
            m_midiCcSwitchFunction = new MidiCcSwitchFunction(functionName + ".Switch",
                AssignerRegularity.Midi,
                portRegular,
                0,
                new [] {"CC"},
                LedValueEventArgs.Off,
                i => midiCcGenericFunction.SetAndSendValue(new RealValueEventArgs(i)));
            m_midiCcIntRealFunction = new MidiCcIntRealFunction(functionName + ".Real",
                AssignerRegularity.Midi,
                portRegular,
                0,
                new [] {"CC"},
                0,
                i => midiCcGenericFunction.SetAndSendValue(new RealValueEventArgs(i)));

            // The colour setting is persisted in the State file under Settings, defaults to green
            // and is limited to the listed CC colours. It is held only in a local, and read once
            // below.
            LedColourTypeEnumConfigFunction f = new LedColourTypeEnumConfigFunction(
                functionName + ".Colour",
                AssignerRegularity.Midi,
                portRegular,
                0,
                UpdateMidiCcColour,
                FileStorageFileId.State,
                ControlRoomColours.ValidMidiCcColours,
                LedColourType.Green,
                FileStorageCategory.Settings);

            // The default label embeds the CC number, e.g. CC 7 gives "CC 7".
            m_midiCcLabelConfigFunction = new TextLabelConfigFunction(
                functionName + ".CustomLabel",
                AssignerRegularity.Midi,
                portRegular,
                0,
                UpdateMidiCcText,
                FileStorageFileId.State,
                new TextValueEventArgs($"CC {m_defaultMidiCcNumber}"),
                FileStorageCategory.Settings);

            // Pushes the current colour and label into the front ends once. Without these two
            // calls, the front ends keep the legend "CC" and their initial colour until the first
            // change.
            UpdateMidiCcColour(f.CurrentEnumValue.EnumValue);
            UpdateMidiCcText(m_midiCcLabelConfigFunction.CurrentTextValue);
        }

        /// <summary>
        /// Keeps both front ends showing the same value whenever the generic function reports one.
        /// </summary>
        private void UpdateMidiCcValues(int value)
        {
            m_midiCcSwitchFunction.UpdateValue(value);
            m_midiCcIntRealFunction.UpdateValue(value);
        }

        private void UpdateMidiCcText(TextValueEventArgs args)
        {
            // An empty or whitespace-only label is not shown. Instead the label setting is reset
            // to the default "CC n", and this call leaves the legends as they are.
            if (string.IsNullOrWhiteSpace(args.TxtValue))
            {
                m_midiCcLabelConfigFunction.SetValue(new TextValueEventArgs($"CC {m_defaultMidiCcNumber}"));
                return;
            }

            m_midiCcSwitchFunction.ReplaceLegends(new[] {args.TxtValue});
            m_midiCcIntRealFunction.ReplaceLegends(new[] {args.TxtValue});
        }

        /// <summary>
        /// Both front ends always share one base colour.
        /// </summary>
        private void UpdateMidiCcColour(LedColourType colour)
        {
            m_midiCcSwitchFunction.SetBaseColour(colour);
            m_midiCcIntRealFunction.SetBaseColour(colour);
        }
    }
}
