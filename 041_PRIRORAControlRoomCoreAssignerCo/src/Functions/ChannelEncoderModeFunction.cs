/*
 * Exposes a ChannelEncoderMode value as an enum-valued assigner function shown as meter numbers,
 * paired with no-op storage and grouping objects and no hardware action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Functions
{
    public class ChannelEncoderModeFunction : EnumGenericFunction<ChannelEncoderMode>
    {
        static readonly string[] s_legends = { "CHMD", "Channel Encoder Mode" };
        public ChannelEncoderModeFunction(
                FunctionId functionId,
                IReadOnlyList<ChannelEncoderMode> validEntries,
                ChannelEncoderMode initialValue)

            : base(EnumValueEventArgs<ChannelEncoderMode>.GetEnumValueEventArgs(initialValue), validEntries)
        {
            SetFunctions(
                new EnumGenericAssignerFunction<ChannelEncoderMode>(functionId, s_legends, this, DisplayAs.MeterNumbers),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
            // The base receives validEntries exactly as given; only ValidModes falls back to every
            // ChannelEncoderMode value when the argument is null, so the two can differ in that
            // case.
            ValidModes = validEntries ?? Enum.GetValues(typeof(ChannelEncoderMode)).Cast<ChannelEncoderMode>().ToList();
        }
        public IReadOnlyList<ChannelEncoderMode> ValidModes { get; }

        protected override void UpdateHardware()
        {
            // No actions necessary
        }
    }
}
