using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.MixerGainApplyingLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// The panner of a source (a path, or one routing of it): the gain with which each source leg
    /// reaches each leg of a destination. It can hold a position (XY) panner, a pan per source leg,
    /// a balance for stereo sources and a level, each as a function on the source's regularity; a
    /// default panner holds none and pans at the centre. The laws, for a stereo destination:
    /// a mono source (or a leg with its own pan) is spread with constant power, cos/sin of
    /// (position + 1) x 45 degrees, so the centre gives 0.707 to each side; the legs of a stereo
    /// source each go to their own side, the balance (or position) turning the other side down
    /// linearly. A destination with other than two legs takes every source leg whole. Only mono
    /// and stereo are panned.
    /// </summary>
    public class PanSection
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("PanSection", SourceLevels.Information);

        private static readonly string[] s_positionLegends = { "Pan" };
        private static readonly string[] s_balanceLegends = { "Bal", "Balance" };
        private static readonly string[] s_levelLegends = { "Lvl", "Level" };

        private readonly List<IPanningDest> m_dests = new List<IPanningDest>();
        private readonly ProcessingBlockFormattingReporter m_sourceFormatReporter;
        private readonly bool m_createPosition;
        private readonly PanControlFunction m_positionFunction;
        private readonly PanControlFunction[] m_legPanFunctions;
        private readonly PanControlFunction m_balanceFunction;
        private readonly PanControlFunction m_levelFunction;

        /// <param name="regularity">The source's regularity; the pan functions are made on it.</param>
        /// <param name="regular">The source's regular.</param>
        /// <param name="parentBlock">The block the functions are stored with; its path's format is the source format.</param>
        /// <param name="name">Prefix of the function names.</param>
        /// <param name="index">Index of the functions (e.g. the destination bus regular of a routing's panner).</param>
        /// <param name="autoSection">Automation section of the functions (unused: they are kept in the memento file, not in automation snapshots).</param>
        /// <param name="colour">LED colour of the functions; the block's default when null.</param>
        /// <param name="createXy">Make a position panner.</param>
        /// <param name="createIndividualLeg">Make a pan for each leg of a stereo source.</param>
        /// <param name="createBalance">Make a balance, for stereo sources.</param>
        /// <param name="pannerUsesAutoWidthDepthHeight">Width, depth and height follow the position; there are none in mono and stereo.</param>
        /// <param name="createWidth">Surround width control (not made: mono and stereo only).</param>
        /// <param name="createDepth">Surround depth control (not made: mono and stereo only).</param>
        /// <param name="createHeight">Surround height control (not made: mono and stereo only).</param>
        /// <param name="createDivergence">Surround divergence control (not made: mono and stereo only).</param>
        /// <param name="createLevel">Make a level (dB) applied on top of the panning.</param>
        /// <param name="isDefaultPanner">A fixed panner with no functions: centre position, unity level.</param>
        public PanSection(AssignerRegularity regularity, int regular, ProcessingBlock parentBlock, string name, int index, AutoSection? autoSection, LedColourType? colour,
                          bool createXy, bool createIndividualLeg = false, bool createBalance = false, bool pannerUsesAutoWidthDepthHeight = false,
                          bool createWidth = false, bool createDepth = false, bool createHeight = false, bool createDivergence = false,
                          bool createLevel = false, bool isDefaultPanner = false)
        {
            m_sourceFormatReporter = new ProcessingBlockFormattingReporter(parentBlock);
            m_createPosition = createXy;

            if (createWidth || createDepth || createHeight || createDivergence)
            {
                s_trace.TraceEvent(TraceEventType.Error, "{0} {1} {2}: surround pan controls asked for; only mono and stereo are panned", name, regularity, regular);
            }

            if (isDefaultPanner)
            {
                return;
            }

            if (createXy)
            {
                parentBlock.StoreFunction(m_positionFunction = new PanControlFunction(name + "Pan", regularity, regular, index, DisplayAs.Pan, s_positionLegends, 0.0, -1.0, 1.0, this), colour);
            }

            if (createIndividualLeg)
            {
                m_legPanFunctions = new[]
                {
                    new PanControlFunction(name + "LeftPan", regularity, regular, index, DisplayAs.Pan, new[] { "LPan", "Left Pan" }, -1.0, -1.0, 1.0, this),
                    new PanControlFunction(name + "RightPan", regularity, regular, index, DisplayAs.Pan, new[] { "RPan", "Right Pan" }, 1.0, -1.0, 1.0, this),
                };
                foreach (var legPanFunction in m_legPanFunctions)
                {
                    parentBlock.StoreFunction(legPanFunction, colour);
                }
            }

            if (createBalance)
            {
                parentBlock.StoreFunction(m_balanceFunction = new PanControlFunction(name + "Balance", regularity, regular, index, DisplayAs.DisplayAsBalance, s_balanceLegends, 0.0, -1.0, 1.0, this), colour);
            }

            if (createLevel)
            {
                parentBlock.StoreFunction(m_levelFunction = new PanControlFunction(name + "Level", regularity, regular, index, DisplayAs.Level, s_levelLegends, 0.0, -10000.0, 12.0, this), colour);
            }
        }

        public void AddPanningDest(IPanningDest panningDest)
        {
            lock (m_dests)
            {
                if (!m_dests.Contains(panningDest))
                {
                    m_dests.Add(panningDest);
                }
            }

            UpdateFunctionValidity();
        }

        public void RemovePanningDest(IPanningDest panningDest)
        {
            lock (m_dests)
            {
                m_dests.Remove(panningDest);
            }

            UpdateFunctionValidity();
        }

        /// <summary>
        /// A destination's format changed: the pan functions are valid only while some destination
        /// has two legs to pan between.
        /// </summary>
        public void DestFormatChanged(IPanningDest panningDest) => UpdateFunctionValidity();

        /// <summary>
        /// The gain from the source leg to the destination leg.
        /// </summary>
        public double GetPanGain(FormatComponent destComponent, int sourceLegOffset)
        {
            double level = m_levelFunction != null ? ProcessingBlockUtils.DBToGain(m_levelFunction.CurrentRealValue.RealValue) : 1.0;
            if (destComponent.ParentFormat.NumComponents != 2)
            {
                return level;
            }

            bool destIsLeft = destComponent.Index == 0;
            int numSourceLegs = m_sourceFormatReporter.FormatComponentAware != null ? 1 : m_sourceFormatReporter.Format?.NumComponents ?? 1;

            if (m_legPanFunctions != null && numSourceLegs == 2 && sourceLegOffset < m_legPanFunctions.Length)
            {
                return level * ConstantPowerGain(m_legPanFunctions[sourceLegOffset].CurrentRealValue.RealValue, destIsLeft);
            }

            if (numSourceLegs == 1)
            {
                // With no position panner a mono source reaches both sides whole.
                return level * (m_createPosition ? ConstantPowerGain(Position, destIsLeft) : 1.0);
            }

            // Each leg of a stereo source goes to its own side only.
            if (sourceLegOffset != destComponent.Index)
            {
                return 0.0;
            }

            double balance = m_balanceFunction?.CurrentRealValue.RealValue ?? Position;
            return level * (destIsLeft ? Math.Min(1.0, 1.0 - balance) : Math.Min(1.0, 1.0 + balance));
        }

        private double Position => m_positionFunction?.CurrentRealValue.RealValue ?? 0.0;

        private static double ConstantPowerGain(double position, bool left)
        {
            double angle = (Math.Max(-1.0, Math.Min(1.0, position)) + 1.0) * Math.PI / 4.0;
            return left ? Math.Cos(angle) : Math.Sin(angle);
        }

        private void PanChanged()
        {
            IPanningDest[] dests;
            lock (m_dests)
            {
                dests = m_dests.ToArray();
            }

            foreach (var dest in dests)
            {
                dest.PanGainsChanged();
            }
        }

        private void UpdateFunctionValidity()
        {
            IPanningDest[] dests;
            lock (m_dests)
            {
                dests = m_dests.ToArray();
            }

            bool anyStereoDest = false;
            foreach (var dest in dests)
            {
                dest.GetDestFormats(out Format format, out Format[] formats);
                anyStereoDest |= format?.NumComponents == 2;
                foreach (var curFormat in formats ?? Array.Empty<Format>())
                {
                    anyStereoDest |= curFormat?.NumComponents == 2;
                }
            }

            var panFunctions = new List<PanControlFunction> { m_positionFunction, m_balanceFunction };
            panFunctions.AddRange(m_legPanFunctions ?? Array.Empty<PanControlFunction>());
            foreach (var panFunction in panFunctions)
            {
                if (panFunction != null)
                {
                    GenericFunctionValidityApplier.SetValidity(panFunction, anyStereoDest);
                }
            }
        }

        /// <summary>
        /// One control of the pan section; a change re-applies the section's gains.
        /// </summary>
        private class PanControlFunction : RealGenericFunction
        {
            private readonly PanSection m_panSection;

            public PanControlFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, string[] legends,
                                      double initValue, double minValue, double maxValue, PanSection panSection)
                : base(new RealValueEventArgs(initValue), minValue, maxValue)
            {
                m_panSection = panSection;
                SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index, displayAs, legends, this),
                             new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.Panning),
                             new NoGroupingMasterSlaveGenericGrouping(this));
            }

            protected override void UpdateHardware() => m_panSection?.PanChanged();
        }
    }
}
