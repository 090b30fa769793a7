/*
 * Exposes a FaderSelDawChanRange enum setting as an assigner function, backed by a memento file
 * and with no grouping.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    //
    // Add a fader select channel range function based on enum type
    //
    public class FaderSelDawChanRangeGenericFunction : EnumGenericFunction<FaderSelDawChanRange>
    {
        /// <summary>
        /// When no initial value is given, the setting starts at ChannelRange1Through24.
        /// </summary>
        public FaderSelDawChanRangeGenericFunction(string name, AssignerRegularity regularity, int regular, int index, FaderSelDawChanRange initValue =
                                                       FaderSelDawChanRange.ChannelRange1Through24)
            : base(EnumValueEventArgs<FaderSelDawChanRange>.GetEnumValueEventArgs(initValue))
        {
            // The FunctionId ties the setting to name, regularity, regular and index;
            // DawFaderSelectChanRangeState picks its storage file.
            SetFunctions
            (
                new EnumGenericAssignerFunction<FaderSelDawChanRange>
                (
                new FunctionId(name, regularity, regular, index),
                s_legends,
                this,
                DisplayAs.EncoderDotMultiCutePercent
                ),
                new MementoFileStorageGenericStorage(this, FileStorageFileId.DawFaderSelectChanRangeState),
                new NoGenericGrouping(this)
            );
        }

        private static readonly string[] s_legends =
        {
            "FSlR",
            "Fader Sel Range",
            "Fader Select Channel Range"
        };

        /// <summary>
        /// Applying a value has no hardware side effect here; other code reads the setting through
        /// the function.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
