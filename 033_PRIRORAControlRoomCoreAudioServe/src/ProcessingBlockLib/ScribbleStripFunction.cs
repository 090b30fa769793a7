namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    using System;
    using System.Diagnostics;
    using GenericFunctionLib;
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    /// A function for interfacing with the current output name of a processing block when rendering an AnnotationDisplayMode as a scribble strip. This will show the currently saved name if one has been recalled, otherwise
    /// it will behave as per a String(Generic/Firmware)Function value, displaying the <see cref="GenericFunction.DefaultFunctionValue"/> (or nothing for AnnotationDispalyMode liev displays, if there is no default
    /// value). Setting it will behave as per a StringGenericAssignerFunction, too, i.e. Storing the outgoing value and sending it from the Hardware function (which ignores the call to
    /// UpdateHardware and just goes straight from StorableHardwareIOFunction to GroupingPreprocessedHardwareIOFunction) to the Assigner in response to gestures on
    /// a PurposeBuilt Assigner, and setting the DefaultFunctionValue when a StorageMemento is loaded successfully.
    /// </summary>
    internal class ScribbleStripFunction : GenericFunction
    {
        /// <summary>
        /// The strings representing the input legends to this function.
        /// </summary>
        private static readonly string[] s_legends = {"ScTr", "Scribble Strip"};

        /// <summary>
        /// A static seed name value for the constructor.
        /// </summary>
        private static readonly NameValueEventArgs s_initVal = new NameValueEventArgs(NameEditStatus.Default, string.Empty);

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public ScribbleStripFunction(string name, AssignerRegularity regularity, int regular, int index, IProvidesDefaultName defaultNameProvider) : base(s_initVal, false)
        {
            // The assigner function, the storage and the master/slave grouping are set together.
            // The assigner takes the default-name provider that it subscribes to.
            SetFunctions(
                new ScribbleStripGenericAssignerFunction(name, regularity, regular, index, DisplayAs.StringDisplayMode, s_legends, this, defaultNameProvider),
                new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.FunctionDefault, false),
                new LinkToMasterSlaveGenericGrouping(this)
                );
        }

        /// <summary>
        /// Do not let the hardware/slave function update the Hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
            // doesn't actually need to do anything, just needed to display on displays of the right regularity.
        }
    }

    /// <summary>
    /// A GenericAssigner function which replaces the generic function value with a stored value that can be retreived on power cycle, or set at any time to set
    /// the name of the function to be displayed in an annotation display.
    /// </summary>
    internal class ScribbleStripGenericAssignerFunction : GenericAssignerFunction
    {
        /// <summary>
        /// Our trace source.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource s_trace = new PRIRORA.Severity.SeverityTraceSource("ScribbleStripGenericAssignerFunction", System.Diagnostics.SourceLevels.Information);

        private readonly IProvidesDefaultName m_defaultNameProvider;

        private NameDisplayValueEventArgs m_lastDisplayedValue;

        public ScribbleStripGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            DisplayAs displayAs, string[] legends, GenericFunction genFunc, IProvidesDefaultName defaultNameProvider) : base(name, regularity, regular, index, displayAs, legends, genFunc)
        {
            m_defaultNameProvider = defaultNameProvider;
            // The subscription is never removed, so the provider keeps this function alive for as
            // long as the provider lives.
            m_defaultNameProvider.DefaultNameChanged += DefaultNameChangedEventHandler;
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            ignoreAction = false;

            NameValueEventArgs ret;

            // Only long-name set events are accepted, and the edit status is carried through so a
            // Default status can later pick up the provider's name.
            if (linkedRawInputVal is LongNameSetValueEventArgs lnsvea)
            {
                ret = new NameValueEventArgs(lnsvea.LongNameEditStatus, lnsvea.LongName);
            }
            else
            {
                // An unsupported input is ignored and returns null, after a trace and an assert.
                ignoreAction = true;
                ret = null;
                s_trace.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is unsupported type {0}", linkedRawInputVal.GetType());
                PriroraAssert.Assert(false, "ScribbleStripGenericAssignerFunction received unsupported linkedRawInputVal");
            }

            return ret;
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            // Values of the wrong type are passed through unchanged and are not cached as the last
            // displayed value.
            if (!(currentDisplayVal is NameValueEventArgs newName))
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"currentDisplayVal is not a NameValueEventArgs, it is {currentDisplayVal.GetType()}");
                return currentDisplayVal;
            }

            // When the status is Default, the provider's current name is shown instead of the
            // stored string. When the status is edited, the user's text is shown.
            var name = newName.LongNameEditStatus == NameEditStatus.Default ? m_defaultNameProvider.DefaultName : newName.LongName;
            // The value is cached so a later default-name change knows whether the display is
            // still showing the default.
            return m_lastDisplayedValue = BuildNameDisplayValueEventArgs(newName.LongNameEditStatus, name);
        }

        private void DefaultNameChangedEventHandler(object sender, EventArgs e)
        {
            // Only displays currently showing the default name are refreshed, so a user-edited
            // name is never overwritten. Nothing is sent before the first ConvertToOutput.
            if (m_lastDisplayedValue != null && m_lastDisplayedValue.LongNameEditStatus == NameEditStatus.Default)
            {
                SendToDisplays(BuildNameDisplayValueEventArgs(NameEditStatus.Default, m_defaultNameProvider.DefaultName));
            }
        }

        /// <summary>
        /// Given a string and an edit status, build a NameDisplayValueEventArg pair with both names set to that value.
        /// </summary>
        private static NameDisplayValueEventArgs BuildNameDisplayValueEventArgs(NameEditStatus editStatus, string name)
        {
            // The long and short forms both take the same status and text.
            return new NameDisplayValueEventArgs(editStatus, name, editStatus, name);
        }
    }
}
