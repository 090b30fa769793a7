/*
 * Caches one shared function per display text and colour, per integer and colour, and per LED
 * colour, and registers legend function ids. Each Get method builds its lookup key, looks it up
 * and creates the function only on a miss, then returns its id. Each cache has its own lock, held
 * across both the lookup and the creation, so concurrent callers asking for the same key get the
 * same instance.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    public static class CommonFunctionStore
    {
        /// <summary>
        /// Keyed by the display string with the alternate string appended, paired with the colour.
        /// </summary>
        private static readonly Dictionary<Tuple<string, LedColourType>, DisplayFunction> s_displayFunctions =
            new Dictionary<Tuple<string, LedColourType>, DisplayFunction>();
        /// <summary>
        /// Holds only ids. The LegendFunction built for each id is not kept here.
        /// </summary>
        private static readonly HashSet<FunctionId> s_legendFunctionIds =
            new HashSet<FunctionId>();
        private static readonly Dictionary<Tuple<int, LedColourType>, ReadonlyIntAssignerFunction> s_integerFunctions =
            new Dictionary<Tuple<int, LedColourType>, ReadonlyIntAssignerFunction>();
        private static readonly Dictionary<LedColourType, ReadonlyLedAssignerFunction> s_colourLedFunctions =
            new Dictionary<LedColourType, ReadonlyLedAssignerFunction>();

        private static readonly object s_displayFunctionsLock = new object();
        private static readonly object s_legendFunctionsLock = new object();
        private static readonly object s_integerFunctionsLock = new object();
        private static readonly object s_colourLedFunctionsLock = new object();


        /// <summary>
        /// A null altDisplayString adds nothing to the key. The created function's name uses only
        /// the main string and the colour, for example "Display.Green.Gain".
        /// </summary>
        public static FunctionId GetDisplayFunctionId(string displayString, LedColourType displayColour = LedColourType.Green,
            string altDisplayString = null)
        {
            var displayName = new Tuple<string, LedColourType>(displayString + (altDisplayString ?? String.Empty), displayColour);
            lock (s_displayFunctionsLock)
            {
                DisplayFunction existingDisplayFunction;
                if (!s_displayFunctions.TryGetValue(displayName, out existingDisplayFunction))
                {
                    existingDisplayFunction = new DisplayFunction("Display." + displayColour + "." + displayString,
                        AssignerRegularity.NotSet, 0, 0, displayString, altDisplayString, displayColour);

                    s_displayFunctions.Add(displayName, existingDisplayFunction);
                }

                // On a hit this returns the cached function's id, so the arguments of a later call
                // never change a function created earlier.
                return existingDisplayFunction.Id;
            }
        }


        public static FunctionId GetLegendFunctionId(string originalFunctionName, AssignerRegularity originalFunctionRegularity,
            int originalFunctionRegular, int originalFunctionIndex,
            AssignerFunctionLocation originalFunctionLocation, bool createFunctionIfMissing = true)
        {
            // The id is rebuilt on every call, and the set decides by FunctionId equality whether
            // it was seen before.
            var functionId = new FunctionId("Legend." + originalFunctionLocation + "." + originalFunctionName,
                originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex);
            lock (s_legendFunctionsLock)
            {
                // HashSet.Add returns false for an id already present, so a LegendFunction is
                // constructed at most once per distinct id. With createFunctionIfMissing false the
                // id is returned without being recorded or creating anything.
                if (createFunctionIfMissing && s_legendFunctionIds.Add(functionId))
                {
                    new LegendFunction(functionId, originalFunctionName, originalFunctionLocation);
                }
            }
            return functionId;
        }

        public static FunctionId GetIntFunctionId(int integerValue, LedColourType displayColour = LedColourType.Green)
        {
            var integerName = new Tuple<int, LedColourType>(integerValue, displayColour);
            lock (s_integerFunctionsLock)
            {
                ReadonlyIntAssignerFunction existingIntegerFunction;
                if (!s_integerFunctions.TryGetValue(integerName, out existingIntegerFunction))
                {
                    // The colour and value are joined with no separator, so 5 in Green is named
                    // "Integer.Green5" and -5 is named "Integer.Green-5".
                    existingIntegerFunction =
                        new ReadonlyIntAssignerFunction("Integer." + displayColour + integerValue, AssignerRegularity.NotSet, 0, 0,
                            integerValue, displayColour, null);

                    s_integerFunctions.Add(integerName, existingIntegerFunction);
                }

                return existingIntegerFunction.Id;
            }
        }

        public static FunctionId GetColourLedFunctionId(LedColourType displayColour)
        {
            lock (s_colourLedFunctionsLock)
            {
                ReadonlyLedAssignerFunction existingColourLedFunction;
                if (!s_colourLedFunctions.TryGetValue(displayColour, out existingColourLedFunction))
                {
                    // Each colour gets an LED that is always on, with legends "LED" and, for
                    // example, "LED.Red".
                    existingColourLedFunction = new ReadonlyLedAssignerFunction("LED." + displayColour, AssignerRegularity.NotSet, 0, 0,
                        LedStatus.On,
                        new[] {"LED", "LED." + displayColour}, displayColour);

                    s_colourLedFunctions.Add(displayColour, existingColourLedFunction);
                }

                return existingColourLedFunction.Id;
            }
        }

    }
}
