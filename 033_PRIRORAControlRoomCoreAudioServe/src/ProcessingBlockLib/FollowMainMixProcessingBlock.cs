/*
 * Controls whether a path follows the main mix through one boolean DSP coefficient. A formatting
 * reporter forces the function off while the path is not two-component and releases the override
 * when it is. Once every block of the path exists, OnOtherBlocksCreated picks up the lockout
 * overrider of the path's advanced solo block and applies the current state. While following is
 * on, this block holds a restriction on that overrider. UpdateFollowMainMixState applies the
 * restriction before sending true and removes it only after sending false.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.AudioServer.PathLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    class FollowMainMixProcessingBlock : ProcessingBlock, IInitUsesOtherBlocks
    {
        #region Vars
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FollowMainOutputProcessingBlock", SourceLevels.Information);

        /// <summary>
        /// Kept so the path's other blocks can be looked up after creation; the trace output also
        /// names it.
        /// </summary>
        private readonly Path m_parentPath;

        /// <summary>
        /// Gets the Follow Main Mix function of this block.
        /// </summary>
        private readonly FollowMainMixFunction m_followMainMixFunction;

        /// <summary>
        /// Null until OnOtherBlocksCreated. It stays null when the path has no advanced solo block
        /// or that block is not a SoloProcessingBlock, and updates then still send the coefficient.
        /// </summary>
        private FunctionOverrider m_pathSoloFunctionLockOut;

        private readonly ProcessingBlockFormattingReporter m_formatReporter;

        private static readonly string[] s_prirora12FollowMainMixLegends = { "Flw", "Follow 1-2", "Follow Mix 1-2" };

        private readonly IReadOnlyList<BoolDspCoefficient> m_followMainMixDspCoefficients;
        #endregion

        public FollowMainMixProcessingBlock(Path parentPath, bool initFollowState)
            : base(parentPath.Regularity, parentPath.Regular, AutoSection.FixedFunction, LedColourType.Default, false, false)
        {
            m_parentPath = parentPath;
            var regularity = parentPath.Regularity;
            var regular = parentPath.Regular;

            DspItemNumber followMainMixCoefficientNum = null;
            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(regularity))
            {
                followMainMixCoefficientNum = new Prirora12DspCoefficientNumber(Prirora12DspCoefficients.OUTPUT_BUSES_FOLLOW_1_2);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, $"No coefficient/parameter numbers known for regularity {regularity}");
            }

            if (followMainMixCoefficientNum == null
                || !Singleton<DspManagerStore>.Instance.GetBoolDspCoefficients(followMainMixCoefficientNum, Regularity, Regular, out m_followMainMixDspCoefficients))
            {   
                s_trace.TraceEvent(TraceEventType.Error, $"Failed to find bus follow coefficients for {followMainMixCoefficientNum} on Path {Regularity} {Regular}");
            }

            //Allow the Path Type to be checked in the future when we have multiple path types per regularity.
            string[] legends;
            // The same family test picks the legends; any other regularity gets only "Flw".
            if (RegularityProductFamilyHelpers.IsPrirora12Regularity(regularity))
            {
                legends = s_prirora12FollowMainMixLegends;
            }
            else
            {
                legends = new[] { "Flw" };
            }

            StoreFunction(m_followMainMixFunction = new FollowMainMixFunction("FollowMainMix", regularity, regular, 0, legends, this, initFollowState), LedColourType.Solo);

            m_formatReporter = new ProcessingBlockFormattingReporter(this);
            m_formatReporter.FormattingChanged += BlockFormattingChanged;

#region Init State
            // Run once so the override matches the format that exists at construction.
            BlockFormattingChanged(this, EventArgs.Empty);
#endregion
        }

        #region IInitUsesOtherBlocks implementation
        /// <summary>
        /// The solo block may not exist while this constructor runs, so the lookup waits until all
        /// blocks exist. The update then registers a restriction if following starts on.
        /// </summary>
        void IInitUsesOtherBlocks.OnOtherBlocksCreated()
        {
            var processingBlock = m_parentPath.GetProcessingBlock(Path.ProcessingBlockType.PathSoloAdvanced);
            if (processingBlock != null)
            {
                m_pathSoloFunctionLockOut = (processingBlock as SoloProcessingBlock)?.SoloFunctionLockOut;
            }
            UpdateFollowMainMixState();
        }
        #endregion IInitUsesOtherBlocks implementation

        private void BlockFormattingChanged(object sender, EventArgs e)
        {
            // One component or no format gives false and forces the function off; two components
            // gives a null override, which releases it.
            var asExpected = (m_formatReporter.Format?.NumComponents == 2);

            m_followMainMixFunction.SetOverrideState(asExpected ? default(bool?) : false);
        }

        public void UpdateFollowMainMixState()
        {
            var newState = m_followMainMixFunction.CurrentBoolValue.BoolValue;

            s_trace.TraceEvent(TraceEventType.Verbose, "{0} applying follow main mix state {1}.", m_parentPath, newState);

            // Restricting before sending true and releasing after sending false keeps the solo
            // lockout in place for the whole time the DSP may be following.
            if (newState)
            {
                m_pathSoloFunctionLockOut?.ApplyRestriction(this);
            }

            // The lookup above can leave the coefficient list null; nothing is sent then.
            m_followMainMixDspCoefficients?.SendCoefficient(newState);

            if (!newState)
            {
                m_pathSoloFunctionLockOut?.RemoveRestriction(this);
            }
        }
    }
}
