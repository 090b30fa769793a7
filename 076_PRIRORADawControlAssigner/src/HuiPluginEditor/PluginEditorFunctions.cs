using PRIRORA.AssignerLib;
using PRIRORA.DawControlAssigner.DawAssignerFunctions;
using PRIRORA.DawControlAssigner.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.HuiPluginEditor
{
    /// <summary>
    /// The HUI plugin editor of one DAW control port: what the DAW's editor shows, read from the
    /// port's scribbles, the functions that show it on the surface, and the keys that open an
    /// insert slot and page through the editor.
    /// </summary>
    public class PluginEditorFunctions
    {
        private readonly int m_port;

        public PluginEditorFunctions(int port, int longPluginNameLength, int shortPluginNameLength)
        {
            m_port = port;
            ScribbleProcessor = new ScribbleMessageProcessor(port);
            ScribbleFunctions = new PluginEditorMessageFunctions(port, ScribbleProcessor, longPluginNameLength, shortPluginNameLength);
            SlotAccess = new PluginSlotAccessController(port);
            ParamPageFunctions = new PluginParamPageFunctions();
        }

        public ScribbleMessageProcessor ScribbleProcessor { get; }

        public PluginEditorMessageFunctions ScribbleFunctions { get; }

        public PluginSlotAccessController SlotAccess { get; }

        public PluginParamPageFunctions ParamPageFunctions { get; }

        /// <summary>
        /// Makes the surface's plugin mode switch under the given id open and close the DAW's
        /// plugin editor: when the switch lights while the editor is closed, or goes dark while it
        /// is open, the DAW's Insert/Param key is pressed. The switch itself is the surface's.
        /// </summary>
        public void AddPluginEditorActivator(FunctionId functionId)
        {
            var toggleControl = new EventAssignerControl("PluginEditorActivator.InsertParam", functionId.Regularity, functionId.Regular, functionId.Index);
            Assigner.TheAssigner.AssignById(toggleControl.Id, new FunctionId("PluginInsertParam", AssignerRegularity.PerDawControlMidiPort, m_port));

            var activator = new AutoEventAssignerControl();
            activator.DisplayChanged += (sender, e) =>
            {
                bool editorOpen = ScribbleProcessor.UpperScribbleMode != UpperScribbleMode.NoEditWindow;
                if (e is LedValueEventArgs led && (led.LedStatus != LedStatus.Off) != editorOpen)
                {
                    toggleControl.Send(SwitchValueEventArgs.Press);
                    toggleControl.Send(SwitchValueEventArgs.Release);
                }
            };
            Assigner.TheAssigner.AssignById(activator, functionId);
        }
    }

    /// <summary>
    /// The texts of the plugin editor: the DAW's message while it shows no parameters (split over
    /// the surface's scribbles by the message splitters), and the plugin name in a long and a
    /// short form.
    /// </summary>
    public class PluginEditorMessageFunctions
    {
        private readonly ReadonlyStringAssignerFunction m_specialMessageFunction;
        private readonly ReadonlyStringAssignerFunction m_longPluginNameFunction;
        private readonly ReadonlyStringAssignerFunction m_shortPluginNameFunction;

        public PluginEditorMessageFunctions(int port, ScribbleMessageProcessor scribbleProcessor, int longPluginNameLength, int shortPluginNameLength)
        {
            m_specialMessageFunction = new ReadonlyStringAssignerFunction("HuiPluginEditorSpecialMessage", AssignerRegularity.PerDawControlMidiPort, port);
            m_longPluginNameFunction = new ReadonlyStringAssignerFunction("HuiPluginEditorPluginName", AssignerRegularity.PerDawControlMidiPort, port);
            m_shortPluginNameFunction = new ReadonlyStringAssignerFunction("HuiPluginEditorShortPluginNameText", AssignerRegularity.PerDawControlMidiPort, port);

            scribbleProcessor.SpecialMessageChanged += (sender, e) => m_specialMessageFunction.SendValue(scribbleProcessor.SpecialMessage);
            scribbleProcessor.PluginNameChanged += (sender, e) =>
            {
                m_longPluginNameFunction.SendValue(Shorten(scribbleProcessor.PluginName, longPluginNameLength));
                m_shortPluginNameFunction.SendValue(Shorten(scribbleProcessor.PluginName, shortPluginNameLength));
            };
        }

        public FunctionId SpecialMessageStringFunctionId => m_specialMessageFunction.Id;

        private static string Shorten(string text, int length) => text.Length > length ? text.Substring(0, length) : text;
    }

    /// <summary>
    /// Page keys for the plugin editor's scroll encoder.
    /// </summary>
    public class PluginParamPageFunctions
    {
        /// <summary>
        /// Adds the switches PluginScrollUp and PluginScrollDown beside the scroll encoder (same
        /// regularity and regular): each press turns the encoder one step, up to the next page or
        /// down to the one before.
        /// </summary>
        public void CreateScrollWrapperFunctions(EncoderDawAssignerFunction pluginScrollFunction)
        {
            FunctionId scrollId = pluginScrollFunction.Id;
            var scrollControl = new EventAssignerControl("PluginScroll.PageKeys", scrollId.Regularity, scrollId.Regular, scrollId.Index);
            Assigner.TheAssigner.AssignById(scrollControl.Id, scrollId);

            foreach (var (name, step) in new[] { ("PluginScrollUp", 1), ("PluginScrollDown", -1) })
            {
                int delta = step;
                new EventSwitchAssignerFunction(name, scrollId.Regularity, scrollId.Regular, scrollId.Index,
                    new[] { step > 0 ? "PG UP" : "PG DN" },
                    args =>
                    {
                        if (args.SwitchValue == SwitchEventType.Press)
                        {
                            scrollControl.Send(new DeltaValueEventArgs(delta, 1, 1));
                        }
                    });
            }
        }
    }
}
