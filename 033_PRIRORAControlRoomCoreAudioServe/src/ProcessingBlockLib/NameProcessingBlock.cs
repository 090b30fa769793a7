/*
 * Builds the default display name for a path and the name controls that show it.
 * DefaultPathNameProvider listens to the block's format reporter and recomputes a name from the
 * regularity's display text, the regular and the format's component count, raising
 * DefaultNameChanged after each recompute. DefaultNameAssignerFunction relays that name to
 * displays and drops input. NameHelper maps a regular to a letter for letter-style names.
 * NameProcessingBlock wires one provider to an optional path name function and an optional
 * scribble strip.
 */
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    public class DefaultPathNameProvider : IProvidesDefaultName
    {
        private readonly AssignerRegularity m_regularity;
        private readonly int m_regular;
        private readonly string m_regularityDisplayText;
        private string m_defaultPathName;
        private readonly bool m_ignoreRegular;
        private readonly bool m_displayingRegularAsLetter;
        private readonly ProcessingBlockFormattingReporter m_formatReporter;

        internal DefaultPathNameProvider(
            ProcessingBlockFormattingReporter formatReporter,
            AssignerRegularity regularity, int regular,
            string regularityDisplayText = null,
            bool displayingRegularAsLetter = false)
        {
            m_regularity = regularity;
            m_regular = regular;
            m_regularityDisplayText = regularityDisplayText;
            m_displayingRegularAsLetter = displayingRegularAsLetter;
            // A regularity with a single regular gets the bare display text, with no number or
            // letter.
            m_ignoreRegular = regularity.NumRegulars() == 1;
            m_formatReporter = formatReporter;
            m_formatReporter.FormattingChanged += BlockFormattingChanged;
            // Runs before any listener can subscribe, so the first event reaches nobody; callers
            // read DefaultName for the starting value, as NameProcessingBlock does.
            UpdateDefaultName();
        }

        public event EventHandler DefaultNameChanged;
        private void OnDefaultNameChanged()
        {
            DefaultNameChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Empty string when the computed name is null, e.g. when no display text was given and the
        /// bare text branch is chosen.
        /// </summary>
        public string DefaultName => m_defaultPathName ?? string.Empty;

        private void BlockFormattingChanged(object sender, EventArgs e)
        {
            UpdateDefaultName();
        }

        public void UpdateDefaultName()
        {
            string defaultPathName;
            if (!m_ignoreRegular)
            {
                // A format-aware reporter or a one-component format names just this regular, e.g.
                // regular 3 gives the display text followed by " 3".
                if (m_formatReporter?.IsFormatAware == true || m_formatReporter?.Format?.NumComponents == 1)
                {
                    defaultPathName = m_displayingRegularAsLetter
                        ? $"{m_regularityDisplayText} {NameHelper.RegularAsLetter(m_regularity, m_regular)}"
                        : $"{m_regularityDisplayText} {m_regular}";
                }
                else if (m_formatReporter?.Format?.NumComponents > 1)
                {
                    // The range starts at this regular minus its leg number, with leg 0 assumed
                    // when there is no component-aware object. E.g. regular 6 on leg 1 of a
                    // two-component format gives first 5, last 6 and the suffix " 5-6".
                    int legNumber = m_formatReporter?.FormatComponentAware?.GetLegNumber() ?? 0;
                    int firstPath = m_regular - legNumber;
                    int lastPath = firstPath + m_formatReporter.Format.NumComponents - 1;
                    defaultPathName = m_displayingRegularAsLetter
                        ? $"{m_regularityDisplayText} {NameHelper.RegularAsLetter(m_regularity, firstPath)}-{NameHelper.RegularAsLetter(m_regularity, lastPath)}"
                        : $"{m_regularityDisplayText} {firstPath}-{lastPath}";
                }
                else
                {
                    // Reached when the reporter is not format aware and there is no format, or its
                    // component count is below 1.
                    defaultPathName = m_regularityDisplayText;
                }
            }
            else
            {
                defaultPathName = m_regularityDisplayText;
            }

            m_defaultPathName = defaultPathName;

            // Raised on every recompute, even when the name is unchanged.
            OnDefaultNameChanged();
        }
    }

    /// <summary>
    /// Read-only name field. It shows the provider's default name in both name slots with editing
    /// disabled, resends it on every DefaultNameChanged, and drops any input it receives.
    /// </summary>
    public class DefaultNameAssignerFunction : DisableableAssignerFunction
    {
        private readonly IProvidesDefaultName m_defaultNameProvider;

        internal DefaultNameAssignerFunction(IProvidesDefaultName defaultNameProvider, string name, AssignerRegularity regularity, int regular, string initialString, string[] legends)
            : base(name, regularity, regular, 0, DisplayAs.NameField, BuildDefaultNameDisplayValueEventArgs(initialString), InputValidity.ReceiveOnly, OutputValidity.SendToAllInClass, DisplayUnits.Default, LedColourType.None)
        {
            PriroraAssert.Assert(defaultNameProvider != null);

            // Legends are optional; null adds none.
            if (legends != null)
            {
                AddLegends(legends);
            }

            m_defaultNameProvider = defaultNameProvider;
            m_defaultNameProvider.DefaultNameChanged += DefaultNameChangedEventHandler;
        }

        /// <summary>
        /// Empty body: incoming values are dropped, and the name changes only through the provider.
        /// </summary>
        protected internal override void Input(ValueEventArgs e)
        {
        }

        private void DefaultNameChangedEventHandler(object sender, EventArgs e)
        {
            SendToDisplays(BuildDefaultNameDisplayValueEventArgs(m_defaultNameProvider.DefaultName));
        }

        private static NameDisplayValueEventArgs BuildDefaultNameDisplayValueEventArgs(string defaultName)
        {
            return new NameDisplayValueEventArgs(NameEditStatus.Disabled, defaultName, NameEditStatus.Disabled, defaultName);
        }
    }

    static class NameHelper
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NameHelper));
        private const int NumLettersInTheAlphabet = 26;
        private const int AsciiNumberA = 65;

        /// <summary>
        /// True for regularities with at most 26 regulars, so the letters A to Z can cover them.
        /// </summary>
        internal static bool CanRegularityUseLetters(AssignerRegularity regularity)
        {
            return regularity.NumRegulars() <= NumLettersInTheAlphabet;
        }

        internal static char RegularAsLetter(AssignerRegularity regularity, int regular)
        {
            char rtn;

            int sequenceOffset;

            // Regularities whose lowest regular is 0 or 1 use the regularity's own index; others
            // use regular minus 1. E.g. with a minimum of 5, regular 5 gives offset 4 and letter
            // E, while regular 30 gives offset 29 and falls to '?'.
            int firstValue = regularity.Min();

            if (firstValue == 0 || firstValue == 1)
            {
                sequenceOffset = regularity.ToIndex(regular);
            }
            else
            {
                sequenceOffset = regular - 1;
            }

            // Only offsets 0 to 25 become letters, by adding the ASCII code of 'A' (65): offset 0
            // gives A, and 25 gives Z.
            if (sequenceOffset >= 0 && sequenceOffset < NumLettersInTheAlphabet)
            {
                try
                {
                    rtn = Convert.ToChar(sequenceOffset + AsciiNumberA);
                }
                catch (OverflowException e)
                {
                    PriroraAssert.Fail($"Unable to convert {sequenceOffset + AsciiNumberA} to a valid ascii number.");
                    s_trace.TraceEvent(TraceEventType.Warning, 0, $"Unable to convert regular {regular} to a letter, with overflow exception: {e}");
                    rtn = '?';
                }
            }
            else
            {
                // '?' is returned after the assertion, so the caller still gets a printable
                // character.
                rtn = '?';
                PriroraAssert.Fail("sequenceOffset outside the range of letters in the alphabet, not supported.");
            }

            return rtn;
        }
    }

    /// <summary>
    /// Creates the name functions for one path. At least one of the path name and the scribble
    /// strip must be requested, and whichever are present share one DefaultPathNameProvider built
    /// over a new format reporter for this block.
    /// </summary>
    class NameProcessingBlock : ProcessingBlock
    {
        private static readonly string[] s_pathNameLegends = { "PtNm", "Path Name" };

        public NameProcessingBlock(AssignerRegularity regularity, int regular, bool createPathName, bool createScribbleStrip, bool displayingRegularAsLetter)
            : base(regularity, regular, AutoSection.section5, LedColourType.None, false, false)
        {
            PriroraAssert.Assert(createPathName || createScribbleStrip);

            // The regularity's full display name is the base text for every default name this
            // provider builds.
            var defaultPathNameProvider = new DefaultPathNameProvider(new ProcessingBlockFormattingReporter(this), regularity, regular, regularity.FullDisplayName(), displayingRegularAsLetter);

            if (createPathName)
            {
                // The initial string is read now because the provider's first change event fired
                // before this function subscribed.
                var pathName = new DefaultNameAssignerFunction(defaultPathNameProvider, "PathName", regularity, regular, defaultPathNameProvider.DefaultName, s_pathNameLegends);
                StoreAssignerFunction(pathName);
            }

            if (createScribbleStrip)
            {
                ScribbleStripFunction scribbleStrip = new ScribbleStripFunction("ScribbleStrip", regularity, regular, 0, defaultPathNameProvider);
                StoreFunction(scribbleStrip);
            }
        }
    }
}
