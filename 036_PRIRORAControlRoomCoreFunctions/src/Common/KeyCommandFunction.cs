/*
 * Holds a key-command sequence as a generic function, stored in a memento file and applied through
 * a SoftKeyConfig. KeyCommandGenericAssignerFunction is its assigner side: it accepts only
 * KeyCommandValueEventArgs input and takes it as the new value unchanged. When the value is
 * applied to hardware, KeyCommandFunction asks the SoftKeyConfig to rebuild its key command
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.Common
{
    /// <summary>
    /// This is GenericFunction able to send key commands
    /// </summary>
    internal class KeyCommandFunction : GenericFunction
    {
        private readonly SoftKeyConfig m_softKeyConfig;

        private static readonly string[] s_legends =
        {
            "Key",
            "Key Command"
        };

        /// <summary>
        /// One shared empty sequence, used as the start value whenever no default is passed.
        /// </summary>
        public static readonly KeyCommandValueEventArgs EmptyKeySequenceValue =
            new KeyCommandValueEventArgs(new List<HidKeyCommand>());

        /// <summary>
        /// The cast throws if the current value is of any other ValueEventArgs type.
        /// </summary>
        public KeyCommandValueEventArgs CurrentKeyCommandValue => (KeyCommandValueEventArgs)CurrentValue;

        public KeyCommandFunction(string name, AssignerRegularity regularity, int regular, int index, SoftKeyConfig softKeyConfig,
                                  FileStorageFileId fileId, KeyCommandValueEventArgs defaultKeyCommandValue = null)
            : base(defaultKeyCommandValue ?? EmptyKeySequenceValue)
        {
            SetFunctions
            (
                new KeyCommandGenericAssignerFunction(new FunctionId(name, regularity, regular, index), s_legends, this),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this)
            );

            // Set after SetFunctions, so the field is assigned only once the functions are in
            // place.
            m_softKeyConfig = softKeyConfig;
        }

        protected override void UpdateHardware()
        {
            // The SoftKeyConfig rebuilds its sequence, so every applied key-command change reaches
            // it.
            m_softKeyConfig.UpdateKeyCommandSequence();
        }
    }

    internal class KeyCommandGenericAssignerFunction : GenericAssignerFunction
    {
        public KeyCommandGenericAssignerFunction(FunctionId functionId, string[] legends, KeyCommandFunction genFunc)
            : base(functionId, DisplayAs.KeyCommand, legends, genFunc) { }

        public KeyCommandGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
                                                 string[] legends, KeyCommandFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        /// <summary>
        /// Ignores the display value and the ungrouped value and returns the raw input as the new
        /// value.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                                                      ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            // Any input that is not a KeyCommandValueEventArgs is traced as an error and then
            // rejected with an exception.
            if (!(linkedRawInputVal is KeyCommandValueEventArgs linkedEnumArgs))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                   @"linkedRawInputVal is not an KeyCommandValueEventArgs, it is {0}",
                                   linkedRawInputVal.GetType());
                throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), @"not a KeyCommandValueEventArgs");
            }

            return linkedEnumArgs;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(KeyCommandGenericAssignerFunction));
    }
}
