/*
 * Converts between 1-based rack slot numbers and rack/element pairs. Slots are interleaved, so the
 * first elements of all racks come before any second element.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    public static class EffectsRackMap
    {
        public static int MinRackElement => 1;

        /// <summary>
        /// Integer division of the total slot count by the rack count gives the number of elements
        /// per rack.
        /// </summary>
        public static int MaxRackElement => AssignerRegularityHelper.Max( AssignerRegularity.PerRackSlot )
                                          / AssignerRegularityHelper.Max( AssignerRegularity.PerRack );

        public static AssignerRegularity RackSlotRegularity => AssignerRegularity.PerRackSlot;


        public static int GetRackSlot( int rack, int rackElement )
        {
            // With 4 racks, rack 2 element 3 gives 2 + 2 * 4 = 10.
            return rack + ( rackElement - 1 ) * AssignerRegularityHelper.Max( AssignerRegularity.PerRack );
        }


        public static void GetRackAndRackElement( int rackSlot, out int rack, out int rackElement )
        {
            // This is the inverse of GetRackSlot. With 4 racks, slot 10 gives rack (9 % 4) + 1 = 2
            // and element (9 / 4) + 1 = 3.
            rack        = ( ( rackSlot - 1 ) % AssignerRegularityHelper.Max( AssignerRegularity.PerRack ) ) + 1;
            rackElement = ( ( rackSlot - 1 ) / AssignerRegularityHelper.Max( AssignerRegularity.PerRack ) ) + 1;
        }


        public static IEnumerable<int> GetRackSlots( int rack )
        {
            // Steps by the rack count from the rack's first slot, so rack 2 of 4 yields 2, 6, 10
            // and so on up to the highest slot.
            for ( int rackSlot = rack;
                 rackSlot <= AssignerRegularityHelper.Max( AssignerRegularity.PerRackSlot );
                 rackSlot += AssignerRegularityHelper.Max( AssignerRegularity.PerRack ) )
            {
                yield return rackSlot;
            }
        }
    }
}
