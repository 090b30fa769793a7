/*
 * A keyboard soft key switch aimed at one specific tile. It listens to the assigner's tile
 * information and sets TileIdToUse to the id of the first connected tile whose type passes the
 * given test and whose tile regular equals the required one. The constructor subscribes to the
 * event control's display changes before assigning it to the tile information function, so the
 * handler is in place before any value is delivered through that assignment.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.PriroraDeviceControlsEx;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    public class SpecificTileKeyboardSoftKeyAssignerFunction: KeyboardSoftKeyAssignerFunction
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource (nameof(SpecificTileKeyboardSoftKeyAssignerFunction), SourceLevels.Warning);
        
        private readonly Func<TileType, bool> m_isRequiredTileTypeDelegate;
        private readonly int m_requiredTileRegular;
        
        public SpecificTileKeyboardSoftKeyAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, IReadOnlyList<HidKeyCommand> keySequence, 
            Func<TileType, bool> isRequiredTileTypeDelegate, int requiredTileRegular, LedColourType baseColour = LedColourType.Off):base(name, regularity, regular, index, legends, keySequence, baseColour)
        {
            m_isRequiredTileTypeDelegate = isRequiredTileTypeDelegate;
            m_requiredTileRegular = requiredTileRegular;
            
            var tileDisplay = new EventAssignerControl($"{name}TileInfoControl", regularity, regular, index);
            tileDisplay.DisplayChanged += HandleTileInfoDisplayChanged;
            Assigner.TheAssigner.AssignByName(tileDisplay, "Tile Information", AssignerRegularity.NotSet);    
        }

        /// <summary>
        /// Recomputes the id from scratch on every update. It falls back to 0 when the value is not
        /// a tile list, when no tile matches, or when the matching tile is no longer connected.
        /// </summary>
        private void HandleTileInfoDisplayChanged(object sender, ValueEventArgs e)
        {
            int matchingTileId = 0;

            if (e is TileListValueEventArgs tileListVal)
            {
                List<TileValueEventArgs> tileList = tileListVal.TileList;
                int tileCount = tileList.Count;

                for (int i = 0; i < tileCount; i++)
                {
                    TileValueEventArgs tile = tileList[i];

                    if (tile.IsConnected && m_isRequiredTileTypeDelegate(tile.TileType))
                    {
                        if (tile is LogitonixTileValueEventArgs logiTile)
                        {
                            // A tile of the right type but a different regular is skipped and the
                            // search continues. A passing tile that is not a
                            // LogitonixTileValueEventArgs is logged and also skipped.
                            if (logiTile.TileRegular != m_requiredTileRegular) continue;

                            matchingTileId = tile.TileId;
                            break;

                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, $"HandleTileInfoDisplayChanged given Tile {tile.TileSerial} that isn't LogitonixTileInfo so ignoring. (Info is {tile.GetType()}).");
                        }
                    }
                }

            }
            s_trace.TraceEvent(TraceEventType.Verbose, "Setting TileId for tile regular {0} to {1}", 
                m_requiredTileRegular, matchingTileId);
            TileIdToUse = matchingTileId;
        }
    }
}
