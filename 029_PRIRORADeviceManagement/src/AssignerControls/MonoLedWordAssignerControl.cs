/*
 * Shows an integer value on a Digits tile by writing it into a MonoLedWord. Needs no preparation,
 * and ignores value arguments that are not integers.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// This class provides functionality to assigner controls for Tile's Digits display tiles.
    /// </summary>
    public class MonoLedWordAssignerControl : AssignerLib.AssignerControl
    {
        private readonly MonoLedWord m_monoLedWord;

        public MonoLedWordAssignerControl(string name, AssignerRegularity regularity, int regular, int index,
            MonoLedWord monoLedWord):
            base(name, regularity, regular, index)
        {
            m_monoLedWord = monoLedWord;
        }

        public override void  Prepare(PrepareEventArgs e)
        {}

        public override void Display(ValueEventArgs e)
        {
            var intValueEventArgs = e as IntValueEventArgs;
            if (intValueEventArgs == null) return;

            // The ushort cast keeps only the low 16 bits in an unchecked context, e.g. 65537 shows
            // as 1 and -1 as 65535.
            m_monoLedWord.Word = (ushort) intValueEventArgs.IntValue;
        }
    }
}
