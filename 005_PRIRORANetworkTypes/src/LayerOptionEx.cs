/*
 * Maps layer options to DAW protocol types and classifies each option as DAW-based, HUI-based or
 * MCU-based. Two fixed tables drive this. The first maps each option to a DawType; the HUI and MCU
 * checks go through it, and it throws for options it lacks. The second is a set of DAW-based
 * options, used to filter AllValidOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.NetworkTypes
{
    public static class LayerOptionEx
    {
        /// <summary>
        /// None, Unknown and PluginMixer all map to DawType.None, so none of them counts as HUI or
        /// MCU.
        /// </summary>
        private static readonly Dictionary<LayerOption, DawType> s_layerToProtocolMap =

            new Dictionary<LayerOption, DawType>()
            {
                {LayerOption.None, DawType.None}
                , {LayerOption.Unknown, DawType.None}
                , {LayerOption.ProToolsHui, DawType.Hui}
                , {LayerOption.LogicProMcu, DawType.McuLogicPro}
                , {LayerOption.CubaseMcu, DawType.McuCubase}
                , {LayerOption.AbletonLiveMcu, DawType.McuAbletonLive}
                , {LayerOption.StudioOneMcu, DawType.McuStudioOne}
                , {LayerOption.PluginMixer, DawType.None}
                , {LayerOption.LunaMcu, DawType.McuLuna}
                , {LayerOption.PyramixMcu, DawType.McuPyramix}
            };

        private static readonly HashSet<LayerOption> s_dawBasedLayerOptions = new HashSet<LayerOption>()
        {
            LayerOption.ProToolsHui, LayerOption.LogicProMcu, LayerOption.CubaseMcu
            , LayerOption.AbletonLiveMcu, LayerOption.StudioOneMcu, LayerOption.LunaMcu, LayerOption.PyramixMcu
        };

        public static readonly LayerOption[] AllValidOptions =
            new[]
            {
                LayerOption.None,
                LayerOption.ProToolsHui,
                LayerOption.LogicProMcu,
                LayerOption.CubaseMcu,
                LayerOption.AbletonLiveMcu,
                LayerOption.StudioOneMcu,
                LayerOption.LunaMcu,
                LayerOption.PyramixMcu,
                LayerOption.PluginMixer,
            };

        /// <summary>
        /// Static fields initialize in textual order, so this line must stay below AllValidOptions
        /// and s_dawBasedLayerOptions. It yields the seven DAW-based options in AllValidOptions
        /// order, without None and PluginMixer.
        /// </summary>
        private static readonly LayerOption[] s_allValidDawBasedLayerOptions =
            AllValidOptions.Where( curLayerOption => IsDawBased( curLayerOption ) ).ToArray();

        public static IReadOnlyList<LayerOption> AllValidDawBasedLayerOptions => s_allValidDawBasedLayerOptions;


        public static DawType GetDawTypeForLayerOption( this LayerOption option )
        {
            // Any option not in the table throws InvalidOperationException, and IsHuiBased and
            // IsMcuBased throw along with it.
            if ( s_layerToProtocolMap.TryGetValue( option, out DawType dawType ) )
            {
                return dawType;
            }

            throw new InvalidOperationException( "Unknown layer option " + option );
        }

        /// <summary>
        /// Are we doing a layering option involving a DAW instance?
        /// </summary>
        public static bool IsDawBased( this LayerOption layerOption )
        {
            return s_dawBasedLayerOptions.Contains( layerOption );
        }

        public static bool IsHuiBased( this LayerOption type )
        {
            // ProToolsHui is the only option in the table that maps to Hui.
            return type.GetDawTypeForLayerOption()
                       .IsHuiProtocolBased();
        }

        public static bool IsMcuBased( this LayerOption type )
        {
            return type.GetDawTypeForLayerOption()
                       .IsMcuProtocolBased();
        }
    }
}
