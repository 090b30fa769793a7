#region Using
using System.Diagnostics;
using PRIRORA.AudioServer.Common.AudioUtils;
using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
#endregion

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    /// <summary>
    /// Abstract processing block for a channel fader.
    /// </summary>
    abstract class FaderProcessingBlock : ProcessingBlock
    {
        /// <summary>
        /// Trace source.
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource(nameof(FaderProcessingBlock));

        #region Vars
        private readonly FaderGainFunction m_faderGainFunction;
        private readonly BoolGenericFunction m_faderCutFunction;

        /// <summary>
        /// -10000 dB is the off position and matches the gain function's minimum.
        /// </summary>
        private static readonly RealValueEventArgs s_offFaderValue = new RealValueEventArgs(-10000.0);
        private static readonly RealValueEventArgs s_unityFaderValue = new RealValueEventArgs(0.0);
        #endregion Vars

        #region Properties
        /// <summary>
        /// Raw value in dB; FaderGainFactor converts it, so -6 dB gives about 0.5.
        /// </summary>
        public double FaderGainDb => m_faderGainFunction.CurrentRealValue.RealValue;

        /// <summary>
        /// Gets the Fader gain as a factor.
        /// </summary>
        public double FaderGainFactor => ProcessingBlockUtils.DBToGain(FaderGainDb);

        /// <summary>
        /// Gets a value indicating whether fader is cut.
        /// </summary>
        public bool? CutState => m_faderCutFunction?.CurrentBoolValue?.BoolValue;
        #endregion

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="FaderProcessingBlock"/> class.
        /// </summary>
        /// <param name="regularity">The regularity.</param>
        /// <param name="regular">The regular.</param>
        /// <param name="createCutFunction">Whether to store a cut function.</param>
        protected FaderProcessingBlock(AssignerRegularity regularity, int regular, bool createCutFunction = true, bool defaultToZeroDb = false)
            : base(regularity, regular, AutoSection.Fader, LedColourType.Default, false, false)
        {
            // Blocks start at 0 dB (unity) when defaultToZeroDb is set; otherwise they start at
            // off.
            StoreFunction(m_faderGainFunction = new FaderGainFunction("FaderGain", regularity, regular, 0, defaultToZeroDb ? s_unityFaderValue : s_offFaderValue, this));

            if (createCutFunction)
            {
                // The cut starts false and its LED uses the Cut colour.
                StoreFunction(m_faderCutFunction = new FaderCutFunction("Cut", regularity, regular, 0, this, BoolValueEventArgs.False), LedColourType.Cut);
            }
        }
        #endregion ctor

        /// <summary>
        /// Abstract method to update the gain.
        /// </summary>
        public abstract void UpdateFaderGain();

        /// <summary>
        /// Abstract method to update the cut state.
        /// </summary>
        public abstract void UpdateCutState();
    }
}
