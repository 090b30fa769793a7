/*
 * Lets a Colour control override the LED colour of a straight-through function built on the soft
 * key's StraightThrough control. A colour other than None sets the override, while None or a null
 * value clears it.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.TileControlAdaptors
{
    public class SoftKeyColourAdapter
    {
        /// <summary>
        /// Receives every override change; the Colour control itself is only subscribed to and not
        /// kept in a field.
        /// </summary>
        private readonly StraightThroughFunction m_straightThroughFunction;

        public SoftKeyColourAdapter(string name, AssignerRegularity regularity, int regular, int index)
        {
            var colourControl = new EventAssignerControl(name + ".StraightThrough", regularity, regular, index);

            m_straightThroughFunction = new StraightThroughFunction(new FunctionId(name, regularity, regular, index),
                colourControl);

            new DisplayIfValidEventAssignerControl(name + ".Colour", regularity, regular, index)
                .DisplayIfValidChanged += ColourControlDisplayChanged;
        }

        private void ColourControlDisplayChanged(object sender, ValueEventArgs args)
        {
            (args as EnumValueEventArgs<LedColourType>)?.Do(colourArgs =>
            {
                if (colourArgs.EnumValue != LedColourType.None)
                {
                    m_straightThroughFunction.SetOverrideColour(colourArgs.EnumValue);
                }
                else
                {
                    m_straightThroughFunction.SetOverrideColour(null);
                }
            });
            // A null value never reaches the enum branch above, so it is handled here and also
            // clears the override.
            if (args == null)
                m_straightThroughFunction.SetOverrideColour(null);
        }
    }
}
