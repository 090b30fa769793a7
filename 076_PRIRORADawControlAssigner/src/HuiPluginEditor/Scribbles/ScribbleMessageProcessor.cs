using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles
{
    /// <summary>
    /// What the DAW shows on the upper row of the HUI plugin editor scribbles.
    /// </summary>
    public enum UpperScribbleMode
    {
        /// <summary>
        /// Nothing: no plugin edit window is open.
        /// </summary>
        NoEditWindow,
        /// <summary>
        /// The insert pages ("Insert 1-4", "Insert 5").
        /// </summary>
        Inserts,
        /// <summary>
        /// The parameter pages of a plugin ("Page 1/3" ...).
        /// </summary>
        Params,
        /// <summary>
        /// The editor is open but the DAW shows a message in place of parameters.
        /// </summary>
        WaitingForParams,
    }

    /// <summary>
    /// Reads the HUI plugin editor scribbles of one port (the centre labels CsLabel1 to 4 on the
    /// upper row, 5 to 8 on the lower row, ten characters each) and works out what the DAW's
    /// editor is showing: the mode of the upper row, the plugin and the insert slot it sits in,
    /// and the message the DAW shows while it has no parameters to show.
    /// </summary>
    public class ScribbleMessageProcessor
    {
        private const int ScribblesPerRow = 4;
        /// <summary>
        /// In a parameter page the upper scribbles 2 to 4 hold the plugin name (23 characters)
        /// then its depth and slot (7 characters, the slot number at the sixth).
        /// </summary>
        private const int PluginNameLength = 23;
        private const int SlotDigitOffset = PluginNameLength + 5;
        private const int MaxInsertSlot = 5;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ScribbleMessageProcessor), SourceLevels.Warning);

        private readonly object m_lock = new object();
        private readonly string[] m_upper = Enumerable.Repeat(string.Empty, ScribblesPerRow).ToArray();
        private readonly string[] m_lower = Enumerable.Repeat(string.Empty, ScribblesPerRow).ToArray();

        public ScribbleMessageProcessor(int port)
        {
            for (int i = 1; i <= 2 * ScribblesPerRow; i++)
            {
                bool isUpper = i <= ScribblesPerRow;
                var control = new EventAssignerControl($"ScribbleProcessor.{(isUpper ? "Upper" : "Lower")}", AssignerRegularity.PerDawControlMidiPort, port,
                                                       isUpper ? i : i - ScribblesPerRow);
                control.DisplayChanged += ScribbleControlDisplayChanged;
                Assigner.TheAssigner.AssignById(control.Id, new FunctionId($"CsLabel{i}", AssignerRegularity.PerDawControlMidiPort, port));
            }
        }

        public UpperScribbleMode UpperScribbleMode { get; private set; }

        /// <summary>
        /// 1 to 5, or 0 while no insert is being edited.
        /// </summary>
        public int CurrentActiveInsertSlot { get; private set; }

        public string PluginName { get; private set; } = string.Empty;

        /// <summary>
        /// Both rows of the DAW's message while it is WaitingForParams, else empty.
        /// </summary>
        public string SpecialMessage { get; private set; } = string.Empty;

        public event EventHandler UpperScribbleModeChanged;
        public event EventHandler CurrentActiveInsertSlotChanged;
        public event EventHandler PluginNameChanged;
        public event EventHandler SpecialMessageChanged;

        private void ScribbleControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (!(sender is EventAssignerControl control) || !(e is TextValueEventArgs text) || control.Index < 1 || control.Index > ScribblesPerRow)
            {
                return;
            }

            UpperScribbleMode oldMode, newMode;
            int oldSlot, newSlot;
            string oldName, newName, oldMessage, newMessage;
            lock (m_lock)
            {
                oldMode = UpperScribbleMode;
                oldSlot = CurrentActiveInsertSlot;
                oldName = PluginName;
                oldMessage = SpecialMessage;

                bool isUpper = control.Name.EndsWith("Upper", StringComparison.Ordinal);
                (isUpper ? m_upper : m_lower)[control.Index - 1] = text.TxtValue ?? string.Empty;
                Update();

                newMode = UpperScribbleMode;
                newSlot = CurrentActiveInsertSlot;
                newName = PluginName;
                newMessage = SpecialMessage;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Scribble {control.Name} {control.Index} \"{text.TxtValue}\": {newMode}, slot {newSlot}");
            if (newMode != oldMode)
                UpperScribbleModeChanged?.Invoke(this, EventArgs.Empty);
            if (newSlot != oldSlot)
                CurrentActiveInsertSlotChanged?.Invoke(this, EventArgs.Empty);
            if (newName != oldName)
                PluginNameChanged?.Invoke(this, EventArgs.Empty);
            if (newMessage != oldMessage)
                SpecialMessageChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Update()
        {
            string first = m_upper[0].Trim();
            if (m_upper.All(string.IsNullOrWhiteSpace))
            {
                UpperScribbleMode = UpperScribbleMode.NoEditWindow;
            }
            else if (first.StartsWith("Insert", StringComparison.Ordinal))
            {
                UpperScribbleMode = UpperScribbleMode.Inserts;
            }
            else if (first.StartsWith("Page ", StringComparison.Ordinal))
            {
                UpperScribbleMode = UpperScribbleMode.Params;
            }
            else
            {
                UpperScribbleMode = UpperScribbleMode.WaitingForParams;
            }

            if (UpperScribbleMode == UpperScribbleMode.Params)
            {
                string nameAndSlot = string.Concat(m_upper.Skip(1));
                if (nameAndSlot.Length > SlotDigitOffset)
                {
                    PluginName = nameAndSlot.Substring(0, PluginNameLength).Trim();
                    char slotChar = nameAndSlot[SlotDigitOffset];
                    int slot = char.IsDigit(slotChar) ? (int)char.GetNumericValue(slotChar) : 0;
                    if (slot >= 1 && slot <= MaxInsertSlot)
                    {
                        CurrentActiveInsertSlot = slot;
                    }
                }
            }
            else
            {
                // Leaving the parameters drops the plugin being edited.
                CurrentActiveInsertSlot = 0;
                PluginName = string.Empty;
            }

            SpecialMessage = UpperScribbleMode == UpperScribbleMode.WaitingForParams
                ? string.Join(" ", string.Concat(m_upper).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                    .Concat(string.Concat(m_lower).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
                : string.Empty;
        }
    }
}
