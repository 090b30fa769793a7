using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.McuScribbles
{
    /// <summary>
    /// Class that squishes Cubase scribble strips labels (7 chars per MCU protocol)
    /// to 9 or 10 chars for ICO, or to 8 for classic Loopback,
    /// in order to make better use of the more restricted space available.
    /// The squishing is dependent on what the Cubase label contain (eg ChanStrip, Strip, Send,
    /// Send FX, :01/06    etc, some of which contain ' ' chars that can be re-arranged with
    /// other labels that contain ' ' chars.
    /// The squishing is more aggressive the longer the label string available for display.
    /// </summary>
    public class CubaseLabelSquisher
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(CubaseLabelSquisher), SourceLevels.Warning);

        /// <summary>
        /// Every squisher ever constructed is added here so the diagnostics command can recompute
        /// all of them; nothing ever removes an entry.
        /// </summary>
        private static readonly List<CubaseLabelSquisher> s_allCubaseLabelSquishers = new List<CubaseLabelSquisher>();
        private static bool s_squishingDisabledForDiags = false;

        private const int McuLabelLength = 7; // The length of labels that Cubase etc normally provide via the MCU protocol.

        private const int NumLabels = 8;
        /// <summary>
        /// The diagnostics switch is static and overrides every instance, so a squisher reports
        /// disabled whenever it is set, whatever its own enable state.
        /// </summary>
        public bool Enabled { get => m_enabled && !s_squishingDisabledForDiags; }
        private readonly int m_firstDawChan;

        private readonly string[] m_dawLabelStrings = new string[NumLabels];
        private readonly object m_dawLabelStringLock = new object();
        private readonly ReadonlyStringAssignerFunction[] m_adaptedLabelStringFunctions = new ReadonlyStringAssignerFunction[NumLabels];
        private bool m_enabled;
        private CubaseLabelSquisher m_otherLabelDisplayer;
        private bool m_localSquishRequired;
        private bool m_externalSquishRequest;
        private bool SquishingActive { get => m_localSquishRequired || m_externalSquishRequest; }
        private readonly int m_squishedLabelMaxChars;
        private readonly string m_squisherDiagName;
        private readonly ReadonlyStringAssignerFunction m_pageNumbAssignerFunction;
        private readonly int m_pageFunctionIndex;
        private readonly PageNumberFunctions m_pageNumberFunctions;

        static CubaseLabelSquisher()
        {
            AddTerminalCommands();
        }
        public CubaseLabelSquisher(int port, string cubaseLabelFunctionName, string squishedLabelFunctionName,
            string[] labelLegends, // Used by all the newly created squished Display functions.
            int squishedLabelMaxChars, // Up to 10 chars supported by ICO hardware, 8 for DAW lights.
            ReadonlyStringAssignerFunction pageNumberStringFunction = null,
            int? pageFunctionIndex = null,
            PageNumberFunctions pageNumberFunctions = null,
            FunctionId? enableFunctionId = null)
        {
            // Page number handling is wired only when all three page arguments are supplied; if
            // any is missing, none is stored and label 7 never reaches PageNumberFunctions.
            if ((pageNumberStringFunction is object)
                && (pageFunctionIndex is object)
                && (pageNumberFunctions is object))
            {
                m_pageFunctionIndex = pageFunctionIndex!.Value;
                m_pageNumbAssignerFunction = pageNumberStringFunction;
                m_pageNumberFunctions = pageNumberFunctions;
            }
            m_firstDawChan = RegularityUtils.GetPerDawChanRegularFromPortAndStripNumber(port, 1);
            m_squishedLabelMaxChars = squishedLabelMaxChars;
            m_squisherDiagName = squishedLabelFunctionName;
            // Each of the eight strips gets its own output function and its own input control,
            // with regulars running from the port's strip 1 upward (first, first+1, ... first+7).
            for (int index = 0; index < NumLabels; index++)
            {
                int regular = m_firstDawChan + index;

                m_adaptedLabelStringFunctions[index] = new ReadonlyStringAssignerFunction(
                    name: squishedLabelFunctionName,
                    regularity: AssignerRegularity.PerDawChanRegular,
                    regular: regular,
                    legends: labelLegends
                );

                var cubaseLabelControl = new DisplayIfValidEventAssignerControl(
                    controlId: new ControlId(squishedLabelFunctionName + ".CubaseLabelStringControl", AssignerRegularity.PerDawChanRegular, regular, 0));

                cubaseLabelControl.DisplayIfValidChanged += DawLabelChanged;
                cubaseLabelControl.PrepareChanged += DawLabelPrepared;

                Assigner.TheAssigner.AssignById(
                    control: cubaseLabelControl,
                    functionId: new FunctionId(cubaseLabelFunctionName, AssignerRegularity.PerDawChanRegular, regular, 0));
            }
            // With an enable function the squisher starts disabled until that function reports
            // LedStatus.On; without one it is always enabled apart from the diagnostics switch.
            if (enableFunctionId is object)
            {
                m_enabled = false;

                var enableControl = new DisplayIfValidEventAssignerControl(
                    controlId: new ControlId(squishedLabelFunctionName + ".CubaseLabelEnableControl", AssignerRegularity.PerPortRegular, port, 0));

                enableControl.DisplayIfValidChanged += EnableChanged;

                Assigner.TheAssigner.AssignById(
                    control: enableControl,
                    functionId: enableFunctionId);
            }
            else
            {
                m_enabled = true;
            }
            s_allCubaseLabelSquishers.Add(this);
        }

        private void EnableChanged(object? sender, ValueEventArgs? e)
        {
            // Any event other than an LED reading On, including null, counts as disabled.
            var newValue = (e is LedValueEventArgs led) && (led.LedStatus == LedStatus.On);
            if (newValue != m_enabled)
            {
                m_enabled = newValue;
                CalculateAndApplySquishingState();
            }
        }

        private void DawLabelPrepared(object? sender, PrepareEventArgs e)
        {
            if (sender is AssignerControl control)
            {
                // The strip index comes from the control's regular, so it relies on the controls
                // created in the constructor, whose regulars run from m_firstDawChan to
                // m_firstDawChan+7.
                var index = control.Id.Regular - m_firstDawChan;
                PriroraAssert.Assert(index >= 0 && index < NumLabels);
                var function = m_adaptedLabelStringFunctions[index];
                function.SetBaseColour(e.BaseColour, prepareAgain: false);
                function.SetOutputValidity(e.OutputValid, prepareAgain: false);
                function.PrepareAgain();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "DawLabelPrepared called with unexpected sender {0}", sender);
            }
        }
        private void DawLabelChanged(object? sender, ValueEventArgs? e)
        {
            if (sender is AssignerControl control)
            {
                var index = control.Id.Regular - m_firstDawChan;
                PriroraAssert.Assert(index >= 0 && index < NumLabels);
                string? newDawLabel = null;
                if (e is object)
                {
                    if (e is TextValueEventArgs textEvent)
                    {
                        newDawLabel = textEvent.TxtValue;
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, "DawLabelChanged received unexpected value {0}", e);
                    }
                }
                // A null event, or one of the wrong type, clears the stored label to empty rather
                // than keeping the old text, so later code can assume the stored labels are
                // non-null.
                SetDawLabel(index, newDawLabel ?? string.Empty);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "DawLabelChanged called with unexpected sender {0}", sender);
            }
        }

        /// <summary>
        /// Only one partner display is held; a later call replaces the earlier one.
        /// </summary>
        public void RegisterOtherDisplay(CubaseLabelSquisher otherDisplayer)
        {
            m_otherLabelDisplayer = otherDisplayer;
        }

        /// <summary>
        /// The request is ORed with the local decision in SquishingActive, so forcing off never
        /// cancels squishing this instance needs for itself.
        /// </summary>
        public void ForceSquishing(bool squish)
        {
            if (squish != m_externalSquishRequest)
            {
                m_externalSquishRequest = squish;
                ApplySquishingState();
            }
        }

        /// <summary>
        /// The label is stored before the squishing state is recalculated, because the calculation
        /// reads the stored labels.
        /// </summary>
        private void SetDawLabel(int labelIndex, string newDawLabel)
        {
            lock (m_dawLabelStringLock)
            {
                m_dawLabelStrings[labelIndex] = newDawLabel;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} Received label {1} \"{2}\" from DAW", m_squisherDiagName, labelIndex, newDawLabel);
            if (Enabled)
            {
                // This recalculation may already resend every label when the squishing state
                // flips; the changed label is still resent afterwards.
                CalculateAndApplySquishingState(labelIndex);
            }
            UpdateAdaptedLabel(labelIndex);
            // Label 7 carries the page number string such as ":01/06", which is also passed to the
            // shared page number display.
            if (labelIndex == 7)
            {
                if (m_pageNumberFunctions is object)
                {
                    // The PageNumberFunctions instance can be shared between squishers, so updates
                    // to it are serialised on it.
                    lock (m_pageNumberFunctions)
                    {
                        m_pageNumberFunctions.UpdateString(newDawLabel, m_pageFunctionIndex, m_pageNumbAssignerFunction);
                    }
                }
            }
        }

        private void ApplySquishingState()
        {
            UpdateAdaptedLabel();
        }

        /// <summary>
        /// With no index every label is refreshed; with an index only the groups that label belongs
        /// to are refreshed.
        /// </summary>
        private void UpdateAdaptedLabel(int? changedLabelIndex = null)
        {
            if (SquishingActive)
            {
                UpdateSquishedLabels(changedLabelIndex);
            }
            else
            {
                var firstLabel = changedLabelIndex ?? 0;
                var lastLabel = changedLabelIndex ?? NumLabels - 1;
                for (int i = firstLabel; i <= lastLabel; ++i)
                {
                    UpdateStraightThroughLabel(i);
                }
            }
        }

        private void UpdateSquishedLabels(int? changedLabelIndex = null)
        {
            // Results are collected under the lock and sent only after it is released, so
            // SendValue is never called while m_dawLabelStringLock is held.
            var allChangedLabels = new Dictionary<int, string>();
            lock (m_dawLabelStringLock)
            {
                // A few of the cases below run through all the DAW labels caluclating new squished
                // labels. In those cases there is no point in continuing for the remaining cases.

                if (!changedLabelIndex.HasValue || changedLabelIndex <= 2)
                {   // Cubase etc labels 0 thru 2 squeeze together.
                    // When squishing is only forced from the partner display, or the labels are
                    // the input selector's "Direct "/"Routing", labels 0 and 1 pass through
                    // unchanged and label 2 adds nothing to this group.
                    if (!m_localSquishRequired
                        || (m_dawLabelStrings[0] == "Direct "
                            && m_dawLabelStrings[1] == "Routing"))
                    {   // Must be the Input selector form of labels, ie "Direct" for 0 and "Routing" for 1
                        if (changedLabelIndex != 2)
                        {
                            var firstChanged = changedLabelIndex ?? 0;
                            var lastChanged = changedLabelIndex ?? 1;
                            for (int i = firstChanged; i <= lastChanged; ++i)
                            {
                                allChangedLabels.Add(i, m_dawLabelStrings[i]);
                            }
                        }
                    }
                    else
                    {   // Generate *every* squished label (not just ones that have come from the DAW) because ICO either
                        // allows for concatenation of some features into multi-digit data ranges, or it splits atrings onto
                        // multiple data ranges due to maximums such as 8/9/10 chars. Therefore all squished label strings
                        // need to be updated whenever any one changes.
                        var squishedLabels1 = GetSquishedDawLabels(0, 0, 2, 1);
                        for (int i = 0; i <= 1; ++i)
                        {
                            allChangedLabels.Add(i, i < squishedLabels1.Length ? squishedLabels1[i] : string.Empty);
                        }
                    }
                }

                // Label 2 belongs to both groups, so a change to it updates slots 0 and 1 as well
                // as 2 to 5.
                if (!changedLabelIndex.HasValue || (changedLabelIndex >= 2 && changedLabelIndex <= 5))
                {   // Read meters and bars etc (ie labels 2 thru 5) squeeze together.
                    string[] squishedLabels;
                    if (!m_localSquishRequired)
                    {   // Just get squished strings corresponding to labels 2 thru 5.
                        squishedLabels = GetSquishedDawLabels(2, 5);
                    }
                    else
                    {
                        // When squishing locally, the leading chars of label 2 are skipped here
                        // because the group above has already used them.
                        squishedLabels = GetSquishedDawLabels(2, 2, 5);
                    }
                    for (int i = 2; i <= 5; ++i)
                    {
                        int squishedLabelIndex = i - 2;
                        // Slots past the end of the split result are cleared so text from an
                        // earlier, longer split does not remain on screen.
                        allChangedLabels.Add(i, squishedLabelIndex < squishedLabels.Length ? squishedLabels[squishedLabelIndex] : string.Empty);
                    }
                }

                if (!changedLabelIndex.HasValue || changedLabelIndex >= 6)
                {   // The page number string may have already been extracted by the page number functions.
                    // Or we might have just received it.
                    var pageLabel = m_dawLabelStrings[6];
                    // Only displays of 10 or more chars fold the page label's last four characters
                    // into label 7; narrower ones keep labels 6 and 7 as they are.
                    if (m_localSquishRequired && m_squishedLabelMaxChars >= 10
                        && pageLabel.Length == 7 && pageLabel.Substring(0, 3) == "   ")
                    {   // :01/06 is residual part of overall page number.
                        // Leave the :01/06 in CubasePageNumber[1], and clear out label 6 entirely for squished consumers.
                        // Though if the PageNumberFunctions are going to be split off to PageNumberDisplays,
                        // clear them both out entirely because we are not going to use them.
                        if (m_pageNumberFunctions is object)
                        {
                            allChangedLabels.Add(6, string.Empty);
                            allChangedLabels.Add(7, string.Empty);
                        }
                        else
                        {
                            allChangedLabels.Add(6, string.Empty);
                            allChangedLabels.Add(7, pageLabel.Substring(3, 4) + m_dawLabelStrings[7]);
                        }
                    }
                    else
                    {
                        var firstLabel = changedLabelIndex ?? 6;
                        var lastLabel = changedLabelIndex ?? 7;
                        for (int i = firstLabel; i <= lastLabel; ++i)
                        {
                            // When PageNumberFunctions is present it shows the page number
                            // instead, so labels 6 and 7 are blanked here to avoid showing it
                            // twice.
                            allChangedLabels.Add(i, m_pageNumberFunctions is null ? m_dawLabelStrings[i] : string.Empty);
                        }
                    }
                }
            }
            foreach (var labelIndexAndString in allChangedLabels)
            {
                var labelIndex = labelIndexAndString.Key;
                var labelString = labelIndexAndString.Value;
                m_adaptedLabelStringFunctions[labelIndex].SendValue(labelString);
                s_trace.TraceEvent(TraceEventType.Verbose, "{0} updated squished label {1} to \"{2}\"", m_squisherDiagName, labelIndex, labelString);
            }
        }

        /// <summary>
        /// Uses the whole of each label from first to last, with no offsets.
        /// </summary>
        private string[] GetSquishedDawLabels(int firstLabelIndex, int lastLabelIndex)
        {
            return GetSquishedDawLabels(firstLabelIndex, 0, lastLabelIndex);
        }
        private string[] GetSquishedDawLabels(int firstLabelIndex, int firstLabelFirstCharOffset, int lastLabelIndex, int? lastLabelLastCharOffset = null)
        {
            var concatenatedString = new StringBuilder();
            string squishedLabelString;
            lock (m_dawLabelStringLock)
            {
                for (int i = firstLabelIndex; i <= lastLabelIndex; ++i)
                {
                    var labelString = m_dawLabelStrings[i] ?? string.Empty;
                    // Short, non-empty labels are padded only when they lack a trailing space;
                    // full 7-char labels and empty labels are left unpadded.
                    if (labelString.Length < McuLabelLength && labelString.Length > 0 && labelString[labelString.Length - 1] != ' ')
                    {
                        labelString += " "; // This helps where a chunk of strings needs to be split into labels/ICO data ranges at which point
                                            // labels previously ending in [non-space] and now at the beginning of a label would cause concatenation
                                            // between two unrelated labels.
                    }
                    if (i == lastLabelIndex && lastLabelLastCharOffset.HasValue)
                    {
                        // Remove any unwanted trailing chars from the last of a group of labels.
                        var usableLength = System.Math.Min(lastLabelLastCharOffset.Value + 1, labelString.Length);
                        labelString = labelString.Substring(0, usableLength);
                    }
                    if (i == firstLabelIndex && firstLabelFirstCharOffset > 0)
                    {
                        // Remove any unwanted leading chars from the first of a group of labels.
                        if (firstLabelFirstCharOffset < labelString.Length)
                        {
                            var usableLength = labelString.Length - firstLabelFirstCharOffset;
                            labelString = labelString.Substring(firstLabelFirstCharOffset, usableLength);
                        }
                        else
                        {
                            labelString = string.Empty;
                        }
                    }
                    concatenatedString.Append(labelString);
                }
            }
            squishedLabelString = concatenatedString.ToString();

            // Leading spaces are dropped before splitting so the first output slot does not start
            // blank.
            squishedLabelString = squishedLabelString.TrimStart(new char[] { ' ' });
            return SplitConcatenatedLabelStringIntoSeparateLabels(squishedLabelString);
        }

        private string[] SplitConcatenatedLabelStringIntoSeparateLabels(string concatenatedLabelString)
        {
            var squishedLabels = new List<string>();
            // Applies only on displays narrower than 9 chars; for example with 8 chars, 4 spaces
            // go after "Chan" so "Strip" starts on the next slot.
            if (m_squishedLabelMaxChars < 9 && concatenatedLabelString.Length >= 9 && concatenatedLabelString.Substring(0, 9) == "ChanStrip")
            {   
                // ChanStrip labels become overly long and get concatenated into following strings all on one line,
                // making it difficult to decipher where each piece of info begins and ends.
                // We therefore make some more space for it by inserting some extra spaces.
                int extraLength = m_squishedLabelMaxChars - 4;
                concatenatedLabelString = concatenatedLabelString.Insert(4, new string(' ', extraLength));
            }
            // Chunks are cut at a fixed width with no word boundary check, so one word can be
            // split across two slots.
            for (int index = 0; index < concatenatedLabelString.Length;)
            {
                while (index < concatenatedLabelString.Length && concatenatedLabelString[index] == ' ')
                {   // Leading spaces would create separate new ICO data ranges consisting only of spaces, so we ignore them.
                    index++;
                }
                if (index < concatenatedLabelString.Length)
                {
                    var nextLabelLength = System.Math.Min(m_squishedLabelMaxChars, concatenatedLabelString.Length - index);
                    var nextLabelString = concatenatedLabelString.Substring(index, nextLabelLength);
                    index += nextLabelLength;
                    nextLabelString = nextLabelString.TrimEnd(new char[] { ' ' });  // Removes trailing spaces.
                    if (nextLabelString.Length > 0)
                    {   // Let's not add an empty string.
                        squishedLabels.Add(nextLabelString);
                    }
                }
            }
            if (squishedLabels.Count > 1)
            {   // Stop the last label concatenating into the start of something else after its rearranged. (However one "missing" space is
                // not problematic if the only strings are a single (possibly empty) string in which case the last space is already, "padded".)
                squishedLabels[squishedLabels.Count - 1] = squishedLabels[squishedLabels.Count - 1].PadRight(m_squishedLabelMaxChars);
            }
            return squishedLabels.ToArray();
        }
        private void UpdateStraightThroughLabel(int labelIndex)
        {
            string dawLabel;
            lock (m_dawLabelStringLock)
            {
                dawLabel = m_dawLabelStrings[labelIndex];
            }
            m_adaptedLabelStringFunctions[labelIndex].SendValue(dawLabel);
            s_trace.TraceEvent(TraceEventType.Verbose, "{0} updated label {1} straight through to \"{2}\"", m_squisherDiagName, labelIndex, dawLabel);
        }

        private void CalculateAndApplySquishingState(int? changedLabelIndex = null)
        {
            CheckIfSquishingRequired(out bool? squishingRequired, out bool? otherDisplaySquishingRequired, changedLabelIndex);
            // A null result means no decision, so the current state is left unchanged.
            if (squishingRequired.HasValue && squishingRequired != m_localSquishRequired)
            {
                m_localSquishRequired = squishingRequired.Value;
                ApplySquishingState();
            }
            // The partner is told on every decisive recalculation, even when the local state has
            // not changed.
            if ((otherDisplaySquishingRequired is object) && (m_otherLabelDisplayer is object))
            {
                m_otherLabelDisplayer.ForceSquishing(otherDisplaySquishingRequired.Value);
            }
        }

        private void CheckIfSquishingRequired(out bool? localSquishRequired, out bool? otherDisplaySquishRequired, int? changedLabelIndex = null)
        {
            // A change to label 0, 1, 6 or 7 alone never alters the decision; only labels 2 to 5
            // do, even though labels 0, 1, 6 and 7 are read below.
            if (changedLabelIndex.HasValue && (!Enabled || changedLabelIndex < 2 || changedLabelIndex > 5))
            {
                // If the value has changed, it doesn't matter until the displayed meter labels change.
                localSquishRequired = null;
                otherDisplaySquishRequired = null;
                s_trace.TraceEvent(TraceEventType.Verbose, "CheckIfSquishingRequired for {0} reporting no change triggered by changed label {1}", m_squisherDiagName, changedLabelIndex);
            }
            else if (!Enabled)
            {
                // Not squishing anything, either because of the diag command or the enable function.
                localSquishRequired = false;
                otherDisplaySquishRequired = false;
                s_trace.TraceEvent(TraceEventType.Verbose, "CheckIfSquishingRequired for {0} reporting no squishing required as not enabled", m_squisherDiagName);
            }
            else
            {
                lock (m_dawLabelStringLock)
                {
                    // Squish only if label 6 is the page label and label 7 holds a page number string like ":01/06".
                    if (m_dawLabelStrings[6] == "   Page"
                        && (m_dawLabelStrings[7].Length >= 6 && (m_dawLabelStrings[7][0] == ':') && (m_dawLabelStrings[7][3] == '/')))
                    {
                        localSquishRequired = true;

                        // Trim for the cases where Cubase doesn't actually generate a 7 char label string.
                        var label0 = m_dawLabelStrings[0].TrimEnd(new char[] { ' ' });
                        var label1 = m_dawLabelStrings[1].TrimEnd(new char[] { ' ' });

                        bool otherSquishingRequired = (((label0 == "ChanStr") && (label1 == "ip"))                          // Channel strips "ChanStrip"
                                                                || ((label0 == "Inserts") && (label1.Length == 0)));

                        // These label pairs push squishing onto the partner display only on page 1
                        // of a multi-page view.
                        if (m_dawLabelStrings[7].Substring(0, 4) == ":01/")
                        {
                            otherSquishingRequired |= (((label0 == "Send FX") && (label1.Length == 0))                      // Send FX "Send FX"
                                                                || ((label0 == "Master") && (label1 == "FX"))               // Master  "FX"
                                                                || ((label0 == "Instrum") && (label1 == "ent"))             // Instrument
                                                                || (label0 == "VSI" && (label1.Length == 0)));              // VSI "VSI"
                        }
                        otherDisplaySquishRequired = (otherSquishingRequired);
                    }
                    else
                    {
                        localSquishRequired = false;
                        otherDisplaySquishRequired = false;
                    }
                }
                s_trace.TraceEvent(TraceEventType.Verbose, "CheckIfSquishingRequired for {0} reporting local SquashingRequired {1}, other Display required {2} triggered by changed label {3}", m_squisherDiagName, localSquishRequired, otherDisplaySquishRequired, changedLabelIndex);
            }
        }

        private static void AddTerminalCommands()
        {
            var root = new CmdLevel("CubaseLabels",
                "Commands to do with extra rearranging of Cubase label strings");
            root.AddCmd(new Cmd("DISable",
                "Disables the rearranging of Cubase label strings, showing instead the unprocessed received labels for diag purposes",
                DisableSquishingCommand,
                new MandatoryArgument("disabled", "true to disable label processing and display received labels, false to re-enable and revert to standard behaviour.")));

            Singleton<Interp>.Instance.AddCmd(root);
        }

        private static void DisableSquishingCommand(UserArgumentValues args)
        {
            // Arguments that cannot be read as a bool leave the state unchanged.
            if (args.GetBoolValueForArgument("disabled", out var disable))
            {
                System.Console.WriteLine("{0} Cubase label rearranging", disable ? "Disabling" : "Re-enabling");
                s_squishingDisabledForDiags = disable;
                // The list is walked without locking, so the command depends on no squishers being
                // constructed while it runs.
                foreach(var squisher in s_allCubaseLabelSquishers)
                {
                    squisher.CalculateAndApplySquishingState();
                }
            }
        }

        /// <summary>
        /// <para>Holds the modified strings containing the current page number and sends them to the given Assigner Function.</para>
        /// <para>Typically the relevant strings are presented on a display inset in the classic Mackie scribble strips, displaying something like ":01/06" and "Inserts" on 2 mini-scribble strip lines.</para>
        /// </summary>
        public class PageNumberFunctions
        {
            public void UpdateString(string updateString, int stringIndex, ReadonlyStringAssignerFunction stringFunction)
            {
                // Holds a page string such as ":01/06" as "01/06"; any other text clears that
                // slot.
                if (updateString.Length >= 6 && updateString[0] == ':' && updateString[3] == '/')
                {
                    m_pageNumberStrings[stringIndex] = updateString.Substring(1, 5);
                }
                else
                {
                    m_pageNumberStrings[stringIndex] = string.Empty;
                }
                // An empty slot falls back to the other one, so one page string keeps showing
                // while the other slot is blank; stringIndex must be 0 or 1.
                var validString = (m_pageNumberStrings[stringIndex].Length == 0) ? m_pageNumberStrings[(stringIndex + 1) % 2] : m_pageNumberStrings[stringIndex];
                lock (stringFunction)
                {
                    stringFunction.SendValue(validString);
                }
            }
            private readonly string[] m_pageNumberStrings = { string.Empty, string.Empty };
        }
    }
}
