/*
 * Holds the seven settings of one program change control: address, MIDI channel, bank, sub-bank,
 * program change value, name and LED colour. The constructor registers them as children, and
 * LoadInScope builds them against the caller's scope under their property names.
 */
using System.Runtime.CompilerServices;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.ViewModels.UfPages
{
    public class ProgramChangeControlViewModel : LgxViewModel.LgxViewModel
    {
        /// <summary>
        /// The five integer settings are plain int controls; this class holds no range for any of
        /// them.
        /// </summary>
        public LgxIntAssignerControlViewModel Address { get; }

        public LgxIntAssignerControlViewModel MidiChannelNumber { get; }
        
        public LgxIntAssignerControlViewModel Bank { get; }

        public LgxIntAssignerControlViewModel SubBank { get; }

        public LgxIntAssignerControlViewModel ProgramChangeValue { get; }

        public LgxStringAssignerControlViewModel Name { get; }
        
        public LgxEnumAssignerControlViewModel<LedColourType> Colour { get; }

        public ProgramChangeControlViewModel()
        {
            AddChildViewModel(Address = new LgxIntAssignerControlViewModel(), nameof(Address));
            AddChildViewModel(MidiChannelNumber = new LgxIntAssignerControlViewModel(), nameof(MidiChannelNumber));
            AddChildViewModel(Bank = new LgxIntAssignerControlViewModel(), nameof(Bank));
            AddChildViewModel(SubBank = new LgxIntAssignerControlViewModel(), nameof(SubBank));
            AddChildViewModel(ProgramChangeValue = new LgxIntAssignerControlViewModel(), nameof(ProgramChangeValue));
            AddChildViewModel(Name = new LgxStringAssignerControlViewModel(), nameof(Name));
            AddChildViewModel(Colour = new LgxEnumAssignerControlViewModel<LedColourType>(null), nameof(Colour));
        }

        /// <summary>
        /// When loaded through ProgramChangeControlCollectionViewModel, index 0 builds Bank in the
        /// Control[0] scope under the name "Bank".
        /// </summary>
        public void LoadInScope(ControlIdBuilder scope)
        {
            Address.BuildAssignerControl(scope, nameof(Address));
            MidiChannelNumber.BuildAssignerControl(scope, nameof(MidiChannelNumber));
            Bank.BuildAssignerControl(scope, nameof(Bank));
            SubBank.BuildAssignerControl(scope, nameof(SubBank));
            ProgramChangeValue.BuildAssignerControl(scope, nameof(ProgramChangeValue));
            Name.BuildAssignerControl(scope, nameof(Name));
            Colour.BuildAssignerControl(scope, nameof(Colour));
        }
    }
}
