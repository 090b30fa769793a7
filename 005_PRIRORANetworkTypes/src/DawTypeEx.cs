/*
 * Classifies DAW types by control protocol and maps each one to its layer option. The MCU set and
 * the layer-option table are fixed static data. The query methods only read them, and the
 * conversion throws for a type that is missing from the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.NetworkTypes
{
    public static class DawTypeEx
    {
        /// <summary>
        /// Reaper is counted as MCU-based here even though its name has no Mcu prefix.
        /// </summary>
        private static readonly HashSet<DawType> s_mcuDawTypes = new HashSet<DawType>()
        {
            DawType.McuLogicPro, DawType.McuCubase, DawType.McuAbletonLive, DawType.McuStudioOne, DawType.McuLuna, DawType.McuPyramix,
            DawType.Reaper
        };

        private static readonly Dictionary<DawType, LayerOption> s_protocolToLayerOptionMap =
            new Dictionary<DawType, LayerOption>()
            {
                {DawType.Hui, LayerOption.ProToolsHui}
                , {DawType.McuLogicPro, LayerOption.LogicProMcu}
                , {DawType.McuCubase, LayerOption.CubaseMcu}
                , {DawType.McuAbletonLive, LayerOption.AbletonLiveMcu}
                , {DawType.McuStudioOne, LayerOption.StudioOneMcu}
                , {DawType.McuLuna, LayerOption.LunaMcu}
                , {DawType.McuPyramix, LayerOption.PyramixMcu}
                , {DawType.Reaper, LayerOption.Reaper}
                , {DawType.None, LayerOption.None}
            };


        /// <summary>
        /// Distinct: a value with several names is listed once per name.
        /// </summary>
        private static readonly IEnumerable<DawType> s_allDawTypes = Enum.GetValues( typeof(DawType) )
                                                                         .OfType<DawType>().Distinct();


        /// <summary>
        /// Recomputed on each read as the distinct enum values with None removed.
        /// </summary>
        private static IReadOnlyList<DawType> AllValidDawTypes => s_allDawTypes.Where( t => !t.Equals( DawType.None ) ).ToList();

        /// <summary>
        /// Returns a new list each time, so callers cannot change the shared set. The list's order
        /// follows the hash set's enumeration.
        /// </summary>
        public static IReadOnlyList<DawType> McuProtocolDawTypes => s_mcuDawTypes.ToList();


        public static bool IsMcuProtocolBased( this DawType dawType )
        {
            return s_mcuDawTypes.Contains( dawType );
        }


        public static bool IsHuiProtocolBased( this DawType dawType )
        {
            return dawType == DawType.Hui;
        }

        public static LayerOption GetLayerOptionFromDawType( this DawType dawType )
        {
            // Every type in the table converts, None included. Any other value throws
            // InvalidOperationException naming that value.
            if ( s_protocolToLayerOptionMap.TryGetValue( dawType, out LayerOption layerOption ) )
            {
                return layerOption;
            }

            throw new InvalidOperationException( "Unknown daw type " + dawType );
        }

    }
}
