/*
 * Keeps one static table of the effects rack types allowed on the meter bridge and the span items
 * each may use, and answers every query from it: whether a type is allowed, its span list, whether
 * a span suits a type, and which types suit a span. A type missing from the table fires
 * PriroraAssert, then gets a fallback result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig
{
    public static class Helpers
    {
        public static bool IsValidEffectsRackType(this EffectsRackType rackType)
        {
            return ValidEffectsRackTypesForMeterBridge.Contains(rackType);
        }

        public static List<SpanDisplayItem> GetDisplaySpanForEffectsRackType(EffectsRackType rackType)
        {
            List<SpanDisplayItem> result;
            // The returned list is the table's own instance, so changing it changes the answer for
            // every later caller.
            if (s_spanDisplayItemsByFxRackType.TryGetValue(rackType, out result))
            {
                return result;
            }

            PriroraAssert.Assert(false, "Invalid EffectsRackType");
            // Reached only for a type missing from the table; if the assert does not stop
            // execution, the caller gets a single default span.
            return new List<SpanDisplayItem> { SpanDisplayItem.Default };
        }

        /// <summary>
        /// Must stay above ValidEffectsRackTypesForMeterBridge: static initializers run in text
        /// order, and reading Keys before this is built would throw during type initialization.
        /// </summary>
        private static readonly Dictionary<EffectsRackType, List<SpanDisplayItem>> s_spanDisplayItemsByFxRackType
            = new Dictionary<EffectsRackType, List<SpanDisplayItem>>
        {
            {
                EffectsRackType.BbcPpm,
                new List<SpanDisplayItem>
                {
                    new SpanDisplayItem(2, 1),
                }
            },
            {
                EffectsRackType.FFTAnalyser,
                new List<SpanDisplayItem>
                {
                    new SpanDisplayItem(4, 2),
                    new SpanDisplayItem(8, 4),
                    new SpanDisplayItem(6, 3)
                }
            },
            {
                EffectsRackType.JellyfishPhaseScope,
                new List<SpanDisplayItem>
                {
                    new SpanDisplayItem(2, 2),
                }
            },
            {
                EffectsRackType.LissajousPhaseScope,
                new List<SpanDisplayItem>
                {
                    new SpanDisplayItem(2, 2),
                }
            },
            {
                EffectsRackType.LoudnessMeter,
                new List<SpanDisplayItem>
                {
                    new SpanDisplayItem(2, 2),
                    new SpanDisplayItem(4, 2)
                }
            },
            {
                EffectsRackType.TruePeakMeter,
                new List<SpanDisplayItem>
                {
                    new SpanDisplayItem(2, 2),
                }
            }
        };

        /// <summary>
        /// Keys is a live view of the table, so the valid set is exactly its keys.
        /// </summary>
        public static readonly IEnumerable<EffectsRackType> ValidEffectsRackTypesForMeterBridge = s_spanDisplayItemsByFxRackType.Keys;

        public static bool HasValidEffectTypeForDisplaySpan(EffectsRackType rackType, SpanDisplayItem spanItem)
        {
            List<SpanDisplayItem> spanItems;
            if (s_spanDisplayItemsByFxRackType.TryGetValue(rackType, out spanItems))
            {
                // Matching relies on SpanDisplayItem's Equals, as List.Contains does.
                return spanItems.Contains(spanItem);
            }

            PriroraAssert.Assert(false, "Invalid EffectsRackType");
            return false;
        }

        public static IEnumerable<EffectsRackType> GetFxRackTypesCompatibleWithSpan(SpanDisplayItem spanDisplayItem)
        {
            // Runs lazily on each enumeration; SpanDisplayItem(4, 2), for example, is listed under
            // FFTAnalyser and LoudnessMeter, so both are yielded when items built with those
            // arguments compare equal.
            return s_spanDisplayItemsByFxRackType.Where(n => n.Value.Contains(spanDisplayItem)).Select(n => n.Key);
        }
    }
}
