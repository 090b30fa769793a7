/*
 * Decides, per MCU message and DAW type, which controller ports an outgoing message is sent on and
 * how a message from the DAW is spread across ports. The incoming rule reuses the outgoing rule
 * for every message it does not list itself.
 */
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl
{
    internal static class McuDawMessagePortBehaviour
    {
        /// <summary>
        /// Channel-strip controls go straight through on every port, EdShift is a modifier with an
        /// inverted form for Cubase, and every other message goes on the first port only.
        /// </summary>
        public static OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawType dawType, DawControlMessage msg)
        {
            switch (msg)
            {
                // Messages that need to go on all ports go here
                case DawControlMessage.Solo:
                case DawControlMessage.Cut:
                case DawControlMessage.RecReady:
                case DawControlMessage.ChVSel:
                case DawControlMessage.ChVPot:
                case DawControlMessage.Select:
                case DawControlMessage.Touched:
                case DawControlMessage.FaderToZero:
                case DawControlMessage.Fader:
                case DawControlMessage.RecRdyAll:
                case DawControlMessage.AllFaderToZero:
                case DawControlMessage.SelFadersToZero:
                    return OutgoingMessagePortBehaviour.StraightThrough;  

                // The guarded Cubase case must stay above the plain EdShift case, because cases
                // are tried in order and the plain one would otherwise catch Cubase as well.
                case DawControlMessage.EdShift when dawType == DawType.Cubase:
                    return OutgoingMessagePortBehaviour.InvertedModifier;
                case DawControlMessage.EdShift:
                    return OutgoingMessagePortBehaviour.ModifierAlsoOnFirstPort;

                // Everything else goes on port 1 only
                default:
                    return OutgoingMessagePortBehaviour.SendOnFirstPort;
            }
        }

        public static IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawType dawType, DawControlMessage msg)
        {
            bool dawIsNotCubase = dawType != DawType.Cubase;

            switch (msg)
            {
                // Messages that need to come in on all ports go here
                case DawControlMessage.MetersLeft:
                case DawControlMessage.MetersRight:
                case DawControlMessage.ChName:
                case DawControlMessage.ChScrib:
                case DawControlMessage.MeterPeakHoldLeft:
                case DawControlMessage.MeterPeakHoldRight:
                case DawControlMessage.MeterOverloadLeft:
                case DawControlMessage.MeterOverloadRight:
                case DawControlMessage.ChVPotLed:
                    return IncomingMessagePortBehaviour.StraightThrough;

                // Anything that can be determined from the existing outgoing message port behaviour
                default:
                    OutgoingMessagePortBehaviour outgoingMessagePortBehaviour = GetOutgoingMessagePortBehaviour(dawType, msg);
                    // Worked cases: a default message for a non-Cubase DAW is SendOnFirstPort
                    // going out, so coming in it becomes FirstPortUpdatesAll; the same message for
                    // Cubase, or EdShift for any DAW, comes back as StraightThrough.
                    if (dawIsNotCubase && outgoingMessagePortBehaviour == OutgoingMessagePortBehaviour.SendOnFirstPort)
                        return IncomingMessagePortBehaviour.FirstPortUpdatesAll;
                    return IncomingMessagePortBehaviour.StraightThrough;
            }
        }
    }
}
