/*
 * Holds the four settings of one MIDI CC control: channel number, CC number, name and LED colour.
 * The constructor registers them as children, and LoadInScope builds them against the caller's
 * scope under their property names.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class MidiCcControlViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// Channel and CC numbers are plain int controls; this class holds no range for them.
        /// </summary>
        public LgxIntAssignerControlViewModel MidiChannelNumber { get; }

        public LgxIntAssignerControlViewModel MidiCcNumber { get; }

        public LgxStringAssignerControlViewModel Name { get; }

        public LgxEnumAssignerControlViewModel<LedColourType> Colour { get; }

        public MidiCcControlViewModel()
        {
            AddChildViewModel(MidiChannelNumber = new LgxIntAssignerControlViewModel(), nameof(MidiChannelNumber));
            AddChildViewModel(MidiCcNumber = new LgxIntAssignerControlViewModel(), nameof(MidiCcNumber));
            AddChildViewModel(Name = new LgxStringAssignerControlViewModel(), nameof(Name));
            AddChildViewModel(Colour = new LgxEnumAssignerControlViewModel<LedColourType>(null), nameof(Colour));

        }

        /// <summary>
        /// When loaded through MidiCcControlCollectionViewModel, the scope already ends in
        /// "Control[i]", so each setting is built under that indexed scope.
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            MidiChannelNumber.BuildAssignerControl(scope, nameof(MidiChannelNumber));
            MidiCcNumber.BuildAssignerControl(scope, nameof(MidiCcNumber));
            Name.BuildAssignerControl(scope, nameof(Name));
            Colour.BuildAssignerControl(scope, nameof(Colour));
        }
    }
}
