/*
 * Route enums say whether an endpoint is a source or a destination, which routing operations apply
 * as bit flags, and which processing point a route attaches to.
 */
using System;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    public enum IoStyle
    {
        None,
        Source,
        Destination
    }

    [Flags]
    public enum Operations
    {
        None = 0,
        Make = 0b001,
        Replace = 0b010,
        Unmake = 0b100,
        /// <summary>
        /// All has its own bit (8) rather than being Make | Replace | Unmake (7), so a check for
        /// All must test that bit.
        /// </summary>
        All = 0b1000
    }

    public enum RoutingPoint
    {
        /// <summary>
        /// Invalid is 0, so a default RoutingPoint is Invalid.
        /// </summary>
        Invalid,
        Input,
        Input2,
        DefaultInput,
        KeyInput,
        Record,
        Insert,
        Insert2,
        CompSC,
        GateSC,
        Dyn1SC,
        Dyn2SC,
        Output,
        Input3,
        Input4,
        Input5,
        Input6,
        MonitorOutput,
        CueInput,
        LocalTalkback,
    }
}
