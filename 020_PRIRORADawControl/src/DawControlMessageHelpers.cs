/*
 * Turns keypad digits and function-key numbers into the matching DawControlMessage values by
 * lookup in two fixed tables. Any number outside a table is reported through PriroraAssert, and
 * DawControlMessage.Null is returned instead.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    public static class DawControlMessageHelpers
    {
        public static DawControlMessage GetKeypadNumDawControlMessage (int keyNum)
        {
            DawControlMessage dawControlMessage;
            // Valid keys are 0 to 9: for example, 7 gives Kp7, while 10 or -1 is not found.
            if (!s_keypadNumDawControlMessages.TryGetValue(keyNum, out dawControlMessage))
            {
                PriroraAssert.Assert(false, "DawControlMessageHelpers.GetKeypadNumDawControlMessage given invalid keyNum " + keyNum);
                // Callers get Null rather than an exception whenever the assertion lets execution
                // continue.
                dawControlMessage = DawControlMessage.Null;
            }
            return dawControlMessage;
        }

        public static DawControlMessage GetFunctionKeyDawControlMessage (int functionKeyNum)
        {
            DawControlMessage dawControlMessage;
            // Function keys run from 1 to 8, not from 0. An input of 0 or 9 is not found, is
            // reported, and yields Null if the assert returns.
            if (!s_functionKeyDawControlMessages.TryGetValue(functionKeyNum, out dawControlMessage))
            {
                PriroraAssert.Assert(false, "DawControlMessageHelpers.GetFunctionKeyDawControlMessage given invalid keyNum " + functionKeyNum);
                dawControlMessage = DawControlMessage.Null;
            }
            return dawControlMessage;
        }

        private static readonly Dictionary<int, DawControlMessage> s_keypadNumDawControlMessages = new Dictionary<int, DawControlMessage>
        {
            {0, DawControlMessage.Kp0},
            {1, DawControlMessage.Kp1},
            {2, DawControlMessage.Kp2},
            {3, DawControlMessage.Kp3},
            {4, DawControlMessage.Kp4},
            {5, DawControlMessage.Kp5},
            {6, DawControlMessage.Kp6},
            {7, DawControlMessage.Kp7},
            {8, DawControlMessage.Kp8},
            {9, DawControlMessage.Kp9}
        };

        private static readonly Dictionary<int, DawControlMessage> s_functionKeyDawControlMessages = new Dictionary<int, DawControlMessage>
        {
            {1, DawControlMessage.F1},
            {2, DawControlMessage.F2},
            {3, DawControlMessage.F3},
            {4, DawControlMessage.F4},
            {5, DawControlMessage.F5},
            {6, DawControlMessage.F6},
            {7, DawControlMessage.F7},
            {8, DawControlMessage.F8}
        };
    }
}
