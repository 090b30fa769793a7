/*
 * Helpers for UF GUI assigner config: builders for dotted name suffixes, a lookup from a tile
 * regular to its virtual MIDI port, and a test for strip regularities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ControlRoomCore.Daw;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.UfGui
{
    public static class UfUtils
    {
        static readonly HashSet<AssignerRegularity> s_stripHashSet = new HashSet<AssignerRegularity>
        {
            AssignerRegularity.DawChan,
            AssignerRegularity.PerTileStripRegularity
        };

        public static string DawLayerOptionString(int daw, LayerOption layerOption)
        {
            // Here the layer option is joined by string concatenation, so the name uses the enum's
            // name and not its number, unlike the soft-key set names; for example daw 2 gives
            // ".Daw2.LayerOption" followed by the option name.
            return ".Daw" + daw + ".LayerOption" + layerOption;
        }

        public static string DawString(int daw)
        {
            return ".Daw" + daw;
        }

        public static string LayerLayerOptionString(int layer, LayerOption layerOption)
        {
            return ".Layer" + layer + ".LayerOption" + layerOption;
        }

        public static string LayerString(int layer)
        {
            return ".Layer" + layer;
        }

        /// <summary>
        /// An extension method, so it can be called as layerOption.LayerOptionString().
        /// </summary>
        public static string LayerOptionString(this LayerOption layerOption)
        {
            return ".LayerOption" + layerOption;
        }

        public static int GetMidiPortNumber(int tileRegular, int layerRegular, AssignerRegularity regularity,
            AssignerRegularity tileRegularity)
        {
            // The tile regular minus the lowest regular of its regularity gives a zero-based index
            // into the layer's port range; with a lowest regular of 1, tile 3 picks the third
            // port. The range comes from the regularity parameter, while tileRegularity only sets
            // the offset. ElementAt throws when the index falls outside the range.
            return LayerToVirtualMidiPortMapper.GetVirtualMidiPortRangeForLayerAndRegularity(layerRegular, regularity).ElementAt(tileRegular - AssignerRegularityHelper.Min(tileRegularity));
        }

        /// <summary>
        /// Only DawChan and the tile strip regularity count as strip regularities.
        /// </summary>
        public static bool IsStripRegularity(this AssignerRegularity regularity)
        {
            return s_stripHashSet.Contains(regularity);
        }
    }
}
