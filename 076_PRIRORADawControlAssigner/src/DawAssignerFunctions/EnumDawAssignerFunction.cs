/*
 * Relays a DAW setting whose values are the members of enum T, both ways. A value chosen on the
 * surface reaches Input and goes to the DAW through SendToDaw. Values the DAW sends for the one
 * registered message reach ProcessDawInput and are shown. The base constructor registers that
 * callback, and defaultValue is shown until the DAW speaks.
 */
using System.Collections.Generic;
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A DAW setting with named values, such as a channel's automation mode: the DAW's value is
    /// shown, and a value chosen on the surface is sent to the DAW.
    /// </summary>
    public class EnumDawAssignerFunction<T> : DawAssignerFunction where T : struct, Enum
    {
        private readonly DawControlMessage m_dawControlMessage;

        public EnumDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage dawControlMessage,
                                       bool showWithoutTally = false, bool showIfTallyUnknown = false,
                                       OutgoingMessagePortBehaviour? outputBehaviour = null, T defaultValue = default)
            : base(functionId, DisplayAs.DisplayAsEnum, legends, new EnumValueEventArgs<T>(defaultValue), new[] { dawControlMessage },
                   showWithoutTally, showIfTallyUnknown, outputBehaviour)
        {
            m_dawControlMessage = dawControlMessage;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<T> enumArgs)
            {
                // The copy passed as valueToShow is shown at once only when ShouldShowSentValue
                // allows it under the two show flags. Input of any other type is dropped.
                SendToDaw(m_dawControlMessage, new EnumDawControlValue<T>(enumArgs.EnumValue), new EnumValueEventArgs<T>(enumArgs.EnumValue));
            }
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            if (valueToProcess is EnumDawControlValue<T> enumValue)
            {
                SendToDisplays(new EnumValueEventArgs<T>(enumValue.Value));
            }
        }

        protected override void CollatePrepareData()
        {
            // The choices offered are every member of T, in Enum.GetValues order. The ??= keeps
            // any PrepareData already set.
            PrepareData ??= new EnumPrepareEventArgs<T>((T[])Enum.GetValues(typeof(T)));
            base.CollatePrepareData();
        }
    }
}
