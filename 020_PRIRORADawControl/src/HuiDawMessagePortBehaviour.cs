/*
 * Decides how HUI messages are routed when several ports are in use. Outgoing bank and channel
 * scrolling, the jog wheel and some assignment selections go only to the first port. Automation
 * modes, pan and send selections and a few other mode selections go to every port, so each port
 * keeps the same mode. Anything else passes straight through, and every incoming message passes
 * straight through.
 */
namespace PRIRORA.DawControl
{
    internal static class HuiDawMessagePortBehaviour
    {
        public static OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg)
        {
            OutgoingMessagePortBehaviour b;
            switch (msg)
            {
                case DawControlMessage.JogWheel:
                case DawControlMessage.BanksBankLeft:
                case DawControlMessage.BanksBankRight:
                case DawControlMessage.BanksChanLeft:
                case DawControlMessage.BanksChanRight:
                case DawControlMessage.CsRdyAll:
                case DawControlMessage.CsSuspend:
                case DawControlMessage.CsBypass:
                case DawControlMessage.CsAssign:
                case DawControlMessage.CsOutput:
                case DawControlMessage.CsInput:
                    // Relative data and joy-wheels should only be sent on one port.
                    // Also banks/channels.
                    b = OutgoingMessagePortBehaviour.SendOnFirstPort;
                    break;

                case DawControlMessage.CsDefault:
                case DawControlMessage.CsMute:
                case DawControlMessage.CsPan:
                case DawControlMessage.CsSendA:
                case DawControlMessage.CsSendB:
                case DawControlMessage.CsSendC:
                case DawControlMessage.CsSendD:
                case DawControlMessage.CsSendE:
                case DawControlMessage.StAuto:
                case DawControlMessage.StGroup:
                case DawControlMessage.AmTrim:
                case DawControlMessage.AmLatch:
                case DawControlMessage.AmRead:
                case DawControlMessage.AmOff:
                case DawControlMessage.AmWrite:
                case DawControlMessage.AmTouch:
                case DawControlMessage.CsFlip:
                    // Mode selections are sent on every port so that all ports keep the same mode.
                    b = OutgoingMessagePortBehaviour.SendOnAllPorts;
                    break;

                // Any message type not listed above takes the straight-through route, so a new
                // message type gets that behaviour until it is added to one of the groups.
                default:
                    b = OutgoingMessagePortBehaviour.StraightThrough;
                    break;
            }

            return b;
        }

        public static IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg)
        {
            // msg is not consulted; every incoming message type gets the same straight-through
            // behaviour.
            return IncomingMessagePortBehaviour.StraightThrough;
        }
    }
}
