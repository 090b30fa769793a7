/*
 * Keeps meter display settings and a registry that maps each meter domain to the store holding its
 * values. MeterSettings wraps function-viewer controls in small holders that copy the control's
 * value at registration and again on every ValueChanged event, so readers get the latest setting
 * without asking the control; the attack and release holders also keep a precomputed ballistics
 * delta. Per-meter peak hold and overload durations sit in dictionaries keyed by domain and meter
 * type, with fixed defaults when no entry exists. MeterSlot holds one meter's current, peak-hold
 * and overload state. MeterSlots maps each MeterDomain to one value store, which must be
 * registered before any lookup for that domain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    /// <summary>
    /// Holds the global ballistics and hold settings plus per-domain-and-type hold durations. The
    /// global properties read fields set only by the two RegisterGlobal methods, so those methods
    /// must run before the properties are read; until then the holder fields are null.
    /// </summary>
    public class MeterSettings : Singleton<MeterSettings>
    {
        /// <summary>
        /// Fallbacks used when a control holds no RealValueEventArgs at registration. The two
        /// durations are also returned when a per-type lookup finds no entry.
        /// </summary>
        private const int DefaultPeakHoldDurationSec = 1;
        private const int DefaultOverloadDurationSec = 5;
        private const int DefaultAttackRateMs20Db = 10;
        private const int DefaultReleaseRateMs20Db = 500;

        /// <summary>
        /// Keyed by MakeKey(domain, meterType); each key may be registered once.
        /// </summary>
        private readonly Dictionary<int, FuncViewerCtrlAndRealValue> m_peakHoldDurationCtrls = new Dictionary<int, FuncViewerCtrlAndRealValue>();
        private readonly Dictionary<int, FuncViewerCtrlAndRealValue> m_overloadDurationCtrls = new Dictionary<int, FuncViewerCtrlAndRealValue>();
        private BallisticsFuncViewerCtrlAndRealValue m_globalAttackRateCtrl;
        private BallisticsFuncViewerCtrlAndRealValue m_globalReleaseRateCtrl;
        private FuncViewerCtrlAndRealValue m_globalPeakHoldDurationCtrl;
        private FuncViewerCtrlAndRealValue m_globalOverloadDurationCtrl;

        /// <summary>
        /// Caches the control's value as a double. The constructor takes the value from the control
        /// when the control already holds a RealValueEventArgs, otherwise it uses initVal, and the
        /// ValueChanged handler refreshes it from then on.
        /// </summary>
        private class FuncViewerCtrlAndRealValue
        {
            protected readonly AssignerLib.FunctionViewer.FunctionViewerControl m_control;
            public double Value { get; protected set; }

            public FuncViewerCtrlAndRealValue(AssignerLib.FunctionViewer.FunctionViewerControl ctrl, double initVal)
            {
                m_control = ctrl;
                Value = m_control.Value is RealValueEventArgs ? ((RealValueEventArgs)m_control.Value).RealValue : initVal;
                m_control.ValueChanged += ControlOnValueChanged;
            }

            protected virtual void ControlOnValueChanged(object sender, EventArgs e)
            {
                // Values of any other type are ignored, so Value keeps its last real reading.
                RealValueEventArgs realValuePckt = m_control.Value as RealValueEventArgs;
                if (realValuePckt != null)
                {
                    Value = realValuePckt.RealValue;
                }
            }
        }

        /// <summary>
        /// Same caching as the real-valued holder, but it reads RealValueAsInt, so these settings
        /// are whole numbers.
        /// </summary>
        private class FuncViewerCtrlAndIntValue
        {
            protected readonly AssignerLib.FunctionViewer.FunctionViewerControl m_control;
            public int Value { get; protected set; }

            public FuncViewerCtrlAndIntValue(AssignerLib.FunctionViewer.FunctionViewerControl ctrl, int initVal)
            {
                m_control = ctrl;
                Value = m_control.Value is RealValueEventArgs ? ((RealValueEventArgs)m_control.Value).RealValueAsInt : initVal;
                m_control.ValueChanged += ControlOnValueChanged;
            }

            protected virtual void ControlOnValueChanged(object sender, EventArgs e)
            {
                RealValueEventArgs realValuePckt = m_control.Value as RealValueEventArgs;
                if (realValuePckt != null)
                {
                    Value = realValuePckt.RealValueAsInt;
                }
            }
        }

        /// <summary>
        /// Adds BallisticsDelta, recomputed from the integer rate whenever the control changes. For
        /// example, a rate of 10 on an attack control gives 20000 / 10 = 2000, and 500 on a release
        /// control gives -40.
        /// </summary>
        private class BallisticsFuncViewerCtrlAndRealValue : FuncViewerCtrlAndIntValue
        {
            private readonly bool m_isAttack;
            public double BallisticsDelta { get; private set; }

            public BallisticsFuncViewerCtrlAndRealValue(AssignerLib.FunctionViewer.FunctionViewerControl ctrl, bool isAttack, int initVal) : base(ctrl, initVal)
            {
                m_isAttack = isAttack;
                // The base constructor has already set Value here, so the delta starts consistent
                // with it.
                BallisticsDelta = RateToDelta(Value, m_isAttack);
            }

            /// <summary>
            /// Replaces the base handler without calling it, so Value and BallisticsDelta are
            /// updated together in one place.
            /// </summary>
            protected override void ControlOnValueChanged(object sender, EventArgs e)
            {
                RealValueEventArgs realValuePckt = m_control.Value as RealValueEventArgs;
                if (realValuePckt != null)
                {
                    Value = realValuePckt.RealValueAsInt;
                    BallisticsDelta = RateToDelta(Value, m_isAttack);
                }
            }
        }

        public static double MeterUpdateMs { get; set; } = 40.0;

        /// <summary>
        /// The isAttack flag makes the attack holder produce a positive delta and the release
        /// holder a negative one.
        /// </summary>
        public void RegisterGlobalAttackAndReleaseRateControls(AssignerLib.FunctionViewer.FunctionViewerControl attackControl, AssignerLib.FunctionViewer.FunctionViewerControl releaseControl)
        {
            m_globalAttackRateCtrl = new BallisticsFuncViewerCtrlAndRealValue(attackControl, true, DefaultAttackRateMs20Db);
            m_globalReleaseRateCtrl = new BallisticsFuncViewerCtrlAndRealValue(releaseControl, false, DefaultReleaseRateMs20Db);
        }

        public void RegisterGlobalPeakHoldAndOverloadDurationControls(AssignerLib.FunctionViewer.FunctionViewerControl peakHoldControl, AssignerLib.FunctionViewer.FunctionViewerControl overloadControl)
        {
            m_globalPeakHoldDurationCtrl = new FuncViewerCtrlAndRealValue(peakHoldControl, DefaultPeakHoldDurationSec);
            m_globalOverloadDurationCtrl = new FuncViewerCtrlAndRealValue(overloadControl, DefaultOverloadDurationSec);
        }

        /// <summary>
        /// Either control may be null; that setting is then left unregistered and its getter
        /// returns the default. A second registration for the same key is reported through
        /// PriroraAssert.Fail, and the holder registered first stays in the dictionary.
        /// </summary>
        public void RegisterPeakHoldAndOverloadDurationControls(AssignerLib.FunctionViewer.FunctionViewerControl peakHoldControl, AssignerLib.FunctionViewer.FunctionViewerControl overloadControl, MeterDomain domain, short meterType)
        {
            var key = MakeKey(domain, meterType);
            if (peakHoldControl != null)
            {
                if (!m_peakHoldDurationCtrls.ContainsKey(key))
                {
                    m_peakHoldDurationCtrls[key] = new FuncViewerCtrlAndRealValue(peakHoldControl, DefaultPeakHoldDurationSec);
                }
                else
                {
                    PriroraAssert.Fail($"Cannot register a FunctionViewerControl twice for peak hold key {domain} {meterType}");
                }
            }
            if (overloadControl != null)
            {
                if (!m_overloadDurationCtrls.ContainsKey(key))
                {
                    m_overloadDurationCtrls[key] = new FuncViewerCtrlAndRealValue(overloadControl, DefaultOverloadDurationSec);
                }
                else
                {
                    PriroraAssert.Fail($"Cannot register a FunctionViewerControl twice for overload key {domain} {meterType}");
                }
            }
        }

        /// <summary>
        /// Packs the domain into the low 16 bits and the meter type into the high 16 bits; the
        /// shift binds tighter than the OR. For example, domain value 3 and meter type 2 give 3 |
        /// (2 &lt;&lt; 16) = 131075. The ushort cast means only the domain's low 16 bits take part.
        /// </summary>
        private static int MakeKey(MeterDomain domain, short meterType)
        {
            return (ushort)domain | meterType << 16;
        }

        public double GetPeakHoldDurationForDomainAndType(MeterDomain meterDomain, short meterType)
        {
            FuncViewerCtrlAndRealValue val;
            if (m_peakHoldDurationCtrls.TryGetValue(MakeKey(meterDomain, meterType), out val))
            {
                return val.Value;
            }

            // A missing entry is logged at Error level and the default is returned, so the caller
            // still gets a usable duration.
            s_trace.TraceEvent(TraceEventType.Error, $"GetPeakHoldDuration: there should be a registered peak hold duration setting for {meterDomain} {meterType}");
            return DefaultPeakHoldDurationSec;
        }

        public double GetOverloadDurationForDomainAndType(MeterDomain meterDomain, short meterType)
        {
            FuncViewerCtrlAndRealValue val;
            if (m_overloadDurationCtrls.TryGetValue(MakeKey(meterDomain, meterType), out val))
            {
                return val.Value;
            }

            s_trace.TraceEvent(TraceEventType.Error, $"GetOverloadDuration: there should be a registered overload duration setting for {meterDomain} {meterType}");
            return DefaultOverloadDurationSec;
        }

        public double PeakHoldDuration => m_globalPeakHoldDurationCtrl.Value;
        public double OverloadHoldDuration => m_globalOverloadDurationCtrl.Value;
        public int AttackRate => m_globalAttackRateCtrl.Value;
        public double AttackDelta => m_globalAttackRateCtrl.BallisticsDelta;
        public int ReleaseRate => m_globalReleaseRateCtrl.Value;
        public double ReleaseDelta => m_globalReleaseRateCtrl.BallisticsDelta;

        /// <summary>
        /// Turns a rate into a signed delta: 20000 divided by the rate, positive for attack and
        /// negative for release. A zero or negative rate is treated as 1, which avoids dividing by
        /// zero and yields ±20000.
        /// </summary>
        public static double RateToDelta(double rate, bool attack)
        {
            double rateConverted = rate > 0 ? rate : 1;
            return attack ? 20000.0 / rateConverted : -1 * 20000.0 / rateConverted;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MeterSettings", SourceLevels.Error);
    }

    /// <summary>
    /// One meter's state. SlotVal and PeakHoldVal start as NaN and Overload starts false, the same
    /// values ResetSlot restores.
    /// </summary>
    class MeterSlot
    {
        private const bool InitOverloadState = false;
        private const double InitPeakHoldValue = double.NaN;

        public double SlotVal { get; private set; } = double.NaN;
        public const double InitValue = double.NaN;
        public double PeakHoldVal { get; internal set; } = double.NaN;
        public ManuallyUpdatedFields ManuallyUpdatedFields { get; set; }

        public bool Overload { get; internal set; }

        /// <summary>
        /// Skips the write when ManuallyUpdatedFields has the SlotVal flag, so a manually set value
        /// survives automatic updates. In this virtual base version the two durations take no part;
        /// overriding classes receive them.
        /// </summary>
        public virtual void UpdateSlotVal(double newSlotVal, double peakHoldDuration, double overloadDuration)
        {
            /*
             * if manualy set don't update.
             */
            if (!ManuallyUpdatedFields.HasFlag(ManuallyUpdatedFields.SlotVal))
            {
                SlotVal = newSlotVal;
            }
        }

        /// <summary>
        /// Converts seconds to Stopwatch ticks; a pseudo-infinite duration is counted as
        /// int.MaxValue seconds. With a Frequency of 10 000 000, for example, 1.5 s gives 15 000
        /// 000 ticks.
        /// </summary>
        protected static long GetStopWatchTicks(double durationInSeconds)
        {
            return (long)(Stopwatch.Frequency * (durationInSeconds.IsPseudoInfinity() ? int.MaxValue : durationInSeconds));
        }

        /// <summary>
        /// Clears value, peak hold and overload, but leaves ManuallyUpdatedFields as it is.
        /// </summary>
        public void ResetSlot()
        {
            SlotVal = double.NaN;
            PeakHoldVal = double.NaN;
            Overload = false;
        }

        public void ResetPeakHoldValue()
        {
            PeakHoldVal = double.NaN;
        }
    }

    /// <summary>
    /// Static registry in which each MeterDomain maps to one store, either a MeterValuesCache built
    /// here or an external store. Every lookup dispatches on the entry's DomainId.
    /// </summary>
    public static class MeterSlots
    {
        public static MeterValuesCache RegisterMetering(MeteringProfile meteringProfile)
        {
            // Both registration methods share one dictionary, so a domain taken by either method
            // cannot be registered again through the other.
            if (s_meterValueCacheByDomain.ContainsKey(meteringProfile.DomainId))
            {
                throw new ArgumentException($"Specified metering clashes with a registration that has already occurred.");
            }
            var meterValuesCache = new MeterValuesCache(meteringProfile);
            s_meterValueCacheByDomain[meteringProfile.DomainId] = meterValuesCache;

            return meterValuesCache;
        }

        public static void RegisterExternalMeterValueStore(MeterDomain meterDomain, IStoresMeterValues meterValueStore)
        {
            if (s_meterValueCacheByDomain.ContainsKey(meterDomain))
            {
                throw new ArgumentException($"Specified metering clashes with a registration that has already occurred.");
            }
            s_meterValueCacheByDomain[meterDomain] = meterValueStore;
        }

        public static SignalFormat GetSignalFormat(MeterEntry meterEntry)
        {
            // The dictionary indexer throws KeyNotFoundException for a domain that was never
            // registered. The same holds for every getter below except GetRawPeakOverloadValue.
            return s_meterValueCacheByDomain[meterEntry.DomainId].SignalFormat;
        }

        public static double GetRawMeterValue(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetRawMeterValue(meterEntry);
        }

        public static double[] GetRawAndPeakMeterValue(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetRawAndPeakMeterValue(meterEntry);
        }

        public static MeterValuesCache.MeterSlotContents? GetRawPeakOverloadValue(MeterEntry meterEntry)
        {
            // Any exception, whether from a missing domain or from inside the store, is caught
            // here and turned into a console message and a null result.
            try
            {
                return s_meterValueCacheByDomain[meterEntry.DomainId].GetRawPeakOverloadValue(meterEntry);
            }
            catch
            {
                Console.WriteLine("MeterSlots.GetRawPeakOverloadValue could not find key {0}", meterEntry.DomainId);
                return null;
            }
        }

        public static bool GetMeterOverload(MeterEntry meterEntry)
        {
            return s_meterValueCacheByDomain[meterEntry.DomainId].GetMeterOverload(meterEntry);
        }

        public static double GetRawDspMeterValueByIndex(int index, int meterType)
        {
            // Builds an entry in the DSP domain from the meter type narrowed to short and the
            // index, with 0 as the third argument.
            return s_meterValueCacheByDomain[MeterDomain.DspMeterDomain].GetRawMeterValue(new MeterEntry((short)meterType, index, 0));
        }

        private static readonly Dictionary<MeterDomain, IStoresMeterValues> s_meterValueCacheByDomain = new Dictionary<MeterDomain, IStoresMeterValues>();
    }
}
