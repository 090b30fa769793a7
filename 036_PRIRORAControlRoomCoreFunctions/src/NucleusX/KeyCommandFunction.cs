/*
 * Defines a generic function whose value is a key-command sequence, plus the assigner function
 * that feeds it. KeyCommandFunction wires up an assigner, memento-backed file storage under the
 * given file id, and no grouping. On each hardware update it asks its soft key config to refresh
 * its key-command sequence instead of driving hardware itself. The assigner accepts raw input only
 * as KeyCommandValueEventArgs and passes it through unchanged as the new value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlRoomCore.Functions.NucleusX
{
    internal class KeyCommandFunction : GenericFunction
    {
        /// <summary>
        /// Shared empty sequence used when no default is passed; because it is static, every
        /// instance created without a default starts from this same object.
        /// </summary>
        public static readonly KeyCommandValueEventArgs EmptyKeySequenceValue = new KeyCommandValueEventArgs(new List<HidKeyCommand>());
        /// <summary>
        /// The cast holds as long as every value set on this function is a
        /// KeyCommandValueEventArgs, as both the default and the assigner's output are.
        /// </summary>
        public KeyCommandValueEventArgs CurrentKeyCommandValue => (KeyCommandValueEventArgs)CurrentValue;

        public KeyCommandFunction(string name,
                                  AssignerRegularity regularity,
                                  int regular,
                                  int index,
                                  SoftKeyConfig softKeyConfig,
                                  FileStorageFileId fileId,
                                  KeyCommandValueEventArgs defaultKeyCommandValue = null) : base(defaultKeyCommandValue ?? EmptyKeySequenceValue)
        {
            SetFunctions(
                new KeyCommandGenericAssignerFunction(new FunctionId(name, regularity, regular, index), s_legends, this),
                new MementoFileStorageGenericStorage(this, fileId),
                new NoGenericGrouping(this));

            m_softKeyConfig = softKeyConfig;
        }

        /// <summary>
        /// Delegates to the soft key config that was given to the constructor.
        /// </summary>
        protected override void UpdateHardware()
        {
            m_softKeyConfig.UpdateKeyCommandSequence();
        }

        private static readonly string[] s_legends = { "Key", "Key Command" };

        private readonly SoftKeyConfig m_softKeyConfig;
    }

    /// <summary>
    /// Assigner side of KeyCommandFunction, shown with no label, no dialog and no units.
    /// </summary>
    internal class KeyCommandGenericAssignerFunction : GenericAssignerFunction
    {
        public KeyCommandGenericAssignerFunction(FunctionId functionId,
                                                 string[] legends,
                                                 KeyCommandFunction genFunc)
            : base(
                 functionId, 
                 DisplayAs.NoLabelNoDialog, 
                 legends, 
                 genFunc,
                 DisplayUnits.NoUnits)
        {
        }

        /// <summary>
        /// Convenience overload that builds the FunctionId from its parts.
        /// </summary>
        public KeyCommandGenericAssignerFunction(string name,
                                                 AssignerRegularity regularity, 
                                                 int regular, 
                                                 int index, 
                                                 string[] legends,
                                                 KeyCommandFunction genFunc)
            : this(
                  new FunctionId(name, regularity, regular, index),
                  legends, 
                  genFunc)
        {
        }

        /// <summary>
        /// Ignores the current display value and the ungrouped value, returns the raw input itself
        /// as the new value, and never sets ignoreAction. Any other input type is logged as an
        /// error and rejected with ArgumentOutOfRangeException.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;
            KeyCommandValueEventArgs keyCommandInput = linkedRawInputVal as KeyCommandValueEventArgs;

            if (keyCommandInput == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an KeyCommandValueEventArgs, it is {0}", linkedRawInputVal.GetType());
                throw new System.ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a KeyCommandValueEventArgs");
            }

            return keyCommandInput;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(KeyCommandGenericAssignerFunction).Name);
    }
}
