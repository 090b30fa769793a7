using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.PriroraDeviceControlsEx
{
    /// <summary>
    /// A soft key that types a key sequence on the computer through a tile emulating a keyboard.
    /// Its LED is lit while the key is held.
    /// </summary>
    public class KeyboardSoftKeyAssignerFunction : TriggerSwitchAssignerFunction
    {
        private IReadOnlyList<HidKeyCommand> m_keySequence;

        /// <summary>
        /// A soft key whose sequence is given later through SetKeySequence.
        /// </summary>
        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
            LedColourType baseColour = LedColourType.Off)
            : this(name, regularity, regular, index, legends, (IReadOnlyList<HidKeyCommand>)null, baseColour)
        {
        }

        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
            HidKeyCommand keyCommand, LedColourType baseColour = LedColourType.Off)
            : this(name, regularity, regular, index, legends, new[] { keyCommand }, baseColour)
        {
        }

        public KeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
            IReadOnlyList<HidKeyCommand> keySequence, LedColourType baseColour = LedColourType.Off)
            : base(name, regularity, regular, index, LedStatus.On, LedStatus.Off, null, baseColour, legends)
        {
            m_keySequence = keySequence ?? new List<HidKeyCommand>();
        }

        /// <summary>
        /// The tile that types the keys; null lets the tile manager choose.
        /// </summary>
        protected int? TileIdToUse { get; set; }

        public void SetKeySequence(KeyCommandValueEventArgs keyCommand)
        {
            m_keySequence = keyCommand?.HidKeyCommandArrayValue ?? new List<HidKeyCommand>();
        }

        protected override void TriggerInput()
        {
            KeyboardEmulationManager.Instance?.SendKeySequence(m_keySequence, TileIdToUse);
        }
    }
}
