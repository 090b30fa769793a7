/*
 * Caches text labels for each LabelDestination and decides where each incoming scribble label
 * goes. Single labels arrive through OnTextLabelAndRegularChanged and pass through a priority
 * chain: numeric text goes to a temporary destination, Pre/Post is discarded during VSEL,
 * automation status names go to AutoModeName, duplicates of the default are dropped, labels go to
 * the bus filter when it is active, and otherwise to the default destination. Whole banks come
 * back from BusLabelsFilter through OnTextLabelsReceive. Every cache write ends in
 * OnLabelsCacheChanged, which takes a snapshot, resets non-default banks and raises LabelsUpdated
 * under m_lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class TextLabelsCache
        : IDisposable
    {
        //How recently must the event have happened (IN MILLISECONDS) for it to count as a legitimate VSEL event
        //Some DAWs send PRE/POST to volume faders (and the channel strip volume fader) periodically, but 
        //all of them do it when intiating a VSEL operation.
        private const int VSelRecentUpdateThresholdMs = 1000;

        private readonly object m_lock = new object();

        /// <summary>
        /// One LabelsBank per enum value, filled in the constructor, so indexing by any
        /// LabelDestination always finds a bank.
        /// </summary>
        private readonly Dictionary<LabelDestination, LabelsBank> m_labelsCache =
            new Dictionary<LabelDestination, LabelsBank>();

        private readonly BusLabelsFilter m_busLabelsFilter;

        /// <summary>
        /// When set, numeric-looking labels are redirected here and skip the rest of the chain;
        /// null turns that routing off.
        /// </summary>
        private LabelDestination? m_tempSingleNumericLabelDestination;

        private readonly PerChanDawFunctionLedStates m_autoLedStates;
        private readonly PerChanDawFunctionLedStates m_vSelLedStates;
        private readonly FaderTouchStateFunctions m_faderTouchStates;

        /// <param name="portRegular">
        /// Needs to be the DAW regular, or if that doesn't exist in a valid port then Regular1.
        /// </param>
        public TextLabelsCache(int portRegular, PerChanDawFunctionLedStates autoStates, PerChanDawFunctionLedStates vSelStates, FaderTouchStateFunctions touchStates)
        {
            m_autoLedStates = autoStates;
            m_vSelLedStates = vSelStates;
            m_faderTouchStates = touchStates;
            // Only the auto LED states are subscribed; the VSEL and touch states are polled for
            // each label.
            m_autoLedStates.LedStatusChanged += OnAutoStateChanged;
            m_busLabelsFilter = new BusLabelsFilter(portRegular);
            m_busLabelsFilter.OnBankLabelsReceived += OnTextLabelsReceive;

            foreach (LabelDestination labelDest in Enum.GetValues(typeof(LabelDestination)))
            {
                m_labelsCache[labelDest] = new LabelsBank(portRegular, true);
            }
        }

        private void OnAutoStateChanged(object sender, LedStatusAndRegularEventArgs e)
        {
            if (e.Status == LedStatus.Flashing)
            {
                // A flashing auto LED blanks that channel's automation name by writing an empty
                // label.
                SetSingleLabel(LabelDestination.AutoModeName, new TextLabelAndRegularEventArgs("", e.Regular));
            }
        }

        public event EventHandler<TextLabelsCacheEventArgs> LabelsUpdated;

        public bool RoutingNumericTextLabels
        {
            get
            {
                return m_tempSingleNumericLabelDestination.HasValue;
            }
        }

        public LabelDestination DefaultLabelDestination { get; private set; }

        public bool DiscardingSendPrePostLabels { get; set; }

        public void ActivateBusLabelReceive(LabelDestination destination, BusLabelsFilter.UpdateType updateType)
        {
            // The expected indices come from the current default destination's bank, not from
            // destination.
            m_busLabelsFilter.ActivateReceive(destination, DefaultLabelDestination, updateType, GetExpectedIndicesToReceive(), true);
        }

        public void ActivateFlipLabelReceive(LabelDestination destination)
        {
            // The default is switched first so the filter expects the new destination's keys; for
            // ExternalInputNamePrimary these are only its non-empty keys.
            this.SetDefaultDestination(destination);
            m_busLabelsFilter.ActivateReceive(destination, DefaultLabelDestination, BusLabelsFilter.UpdateType.LabelsAndVPots, GetExpectedIndicesToReceive(), false);
        }

        public void SendAnyCachedNamesToLabelDestination(LabelDestination destination, bool checkForVPotUpdates)
        {
            List<string> labels;
            if(m_busLabelsFilter.TryGetWholeBankData(out labels, checkForVPotUpdates))
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("SendAnyCachedNamesToLabelDestination got a bank of labels for {0}", destination));
                SetLabelsList(labels, destination);
                return;
            }
            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SendAnyCachedNamesToLabelDestination did not find any cached labels for {0}", destination));
        }

        public void SetDefaultDestination(LabelDestination destination)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("SetDefaultDestination called with destination {0}", destination));
            DefaultLabelDestination = destination;
        }

        public void SetRouteNumericTextLabelsToNewTempDestination(LabelDestination? destination)
        {
            m_tempSingleNumericLabelDestination = destination;
        }

        public void OnTextLabelAndRegularChanged(object sender, TextLabelAndRegularEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OnTextLabelAndRegularChanged called with {0} => \"{1}\" {2}", e.Regular, e.Label, m_faderTouchStates.GetFaderTouchSenseState(e.Regular)));
            
            // This branch takes every numeric label while a temp destination is set, even one a
            // touched fader suppresses, so such labels never reach the default destination.
            if (IsNumericTextLabel(e) && m_tempSingleNumericLabelDestination.HasValue)
            {
                // Updates are dropped while the fader on that regular is touched.
                if(!m_faderTouchStates.GetFaderTouchSenseState(e.Regular))
                {
                    SetSingleLabel(m_tempSingleNumericLabelDestination.Value, e);
                }
            }
            else if (IsPrePostLabel(e) && DiscardingSendPrePostLabels && m_vSelLedStates.LedStatusWasRecentlyUpdated(e.Regular, VSelRecentUpdateThresholdMs))
            {
                // Pre/Post is discarded only when discarding is on and the VSEL LED for that
                // regular changed within the last 1000 ms; older Pre/Post falls through to the
                // later branches.
                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Got a label \"{0}\" pos {1} that's Pre/Post and set to discard these labels.", e.Label, e.Regular));
            }
            else if (DawAutoStatusEx.IsValidAutoStatusLabel(e.Label))
            {
                // Automation status names go to AutoModeName whatever the default destination is.
                SetSingleLabel(LabelDestination.AutoModeName, e);
            }
            else if (IsExistingDefaultLabel(e))
            {
                // The default destination already holds this label at this regular, so nothing is
                // written and no redundant LabelsUpdated is raised.
                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Got an existing {0} label {1} pos {2}", DefaultLabelDestination, e.Label, e.Regular));
            }
            else if (m_busLabelsFilter.IsActive)
            {
                // While a bus receive is active, the filter collects labels and later delivers
                // whole banks through OnTextLabelsReceive.
                m_busLabelsFilter.OnTextLabelChanged(e.Regular, e.Label);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Sending single label \"{0}\" at pos {1} to default destination {2}", e.Label, e.Regular, DefaultLabelDestination));
                SetSingleLabel(DefaultLabelDestination, e);
            }

            // Runs after whichever branch was taken: a null or empty label also blanks the
            // AutoModeName slot, so one label can raise two updates.
            if(string.IsNullOrEmpty(e.Label))
            {
                SetSingleLabel(LabelDestination.AutoModeName, e);
            }
        }

        private bool IsNumericTextLabel(TextLabelAndRegularEventArgs e)
        {
            double d;
            // e.g. "12" parses, "<20" contains '<', and "Pan" is neither; null fails both tests,
            // so the result is false.
            var isNumeric = double.TryParse(e.Label, out d);
                return e.Label != null && (e.Label.Contains('<') || e.Label.Contains('>')) || isNumeric;
        }

        private bool IsPrePostLabel(TextLabelAndRegularEventArgs e)
        {
            return e.Label == "Pre" || e.Label == "Post";
        }

        private bool IsExistingDefaultLabel(TextLabelAndRegularEventArgs e)
        {
            lock (m_lock)
            {
                // object.Equals compares strings by value and treats two nulls as equal.
                return Equals(m_labelsCache[DefaultLabelDestination].GetLabel(e.Regular), e.Label);
            }
        }

        private HashSet<int> GetExpectedIndicesToReceive()
        {
            lock (m_lock)
            {
                // All keys by default; ExternalInputNamePrimary narrows them to keys whose labels
                // are non-empty.
                var indices = m_labelsCache[DefaultLabelDestination].LabelKeys.ToHashSet();
                if (DefaultLabelDestination == LabelDestination.ExternalInputNamePrimary)
                {
                    // for flip labels
                    indices = m_labelsCache[DefaultLabelDestination].GetNonEmptyLabelKeys();
                }
                s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("GetExpectedIndicesToReceive returning label indices \"{0}\" for {1}", indices.AsString(), DefaultLabelDestination));
                return indices;
            }
        }

        private void OnTextLabelsReceive(object sender, TextLabelsCacheEventArgs e)
        {
            SetLabelsList(e.Labels.ToList(), e.LabelDestination);
        }

        private void SetLabelsList(IEnumerable<string> labels, LabelDestination destination)
        {
            lock (m_lock)
            {
                var labelAsArray = labels.ToArray();
                var currentKeys = m_labelsCache[destination].LabelKeys.ToList();
                // A bank whose count differs from the cache's key count is rejected whole and
                // logged.
                if (currentKeys.Count == labelAsArray.Length)
                {
                    var i = 0;
                    foreach (var key in currentKeys)
                    {
                        // A null entry keeps the label at the same key in the default
                        // destination's bank, not this one's; e.g. [null, "Vox"] over default
                        // ["Kick","Snr"] gives ["Kick","Vox"].
                        var cacheLabel = m_labelsCache[DefaultLabelDestination].GetLabel(key);
                        m_labelsCache[destination].SetLabel(key, labelAsArray[i++] ?? cacheLabel);
                    }
                    // Raised once per bank, not once per label.
                    OnLabelsCacheChanged(destination);
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetLabelsList: Incoming label collection size does not match the cache.");
                }
            }
        }

        private void SetSingleLabel(LabelDestination destination, TextLabelAndRegularEventArgs e)
        {
            lock (m_lock)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("SetSingleLabel sending label {0} at regular {1} to dest {2}", e.Label, e.Regular, destination));
                m_labelsCache[destination].SetLabel(e.Regular, e.Label);
                OnLabelsCacheChanged(destination);
            }
        }

        private void OnLabelsCacheChanged(
            LabelDestination destination)
        {
            // The snapshot is taken before any reset, so listeners receive the labels just
            // written.
            var args = new TextLabelsCacheEventArgs(m_labelsCache[destination].CurrentLabels.ToArray(), destination);
            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OnLabelsCacheChanged called with {0}", args));
            if (destination != DefaultLabelDestination)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OnLabelsCacheChanged resetting labels at destination  {0} as it's not the default destination {1}", destination, DefaultLabelDestination));
                // Non-default destinations are one-shot: after broadcasting they revert to
                // defaults, so the next single label there starts from a fresh bank.
                m_labelsCache[destination].SetAllToDefault();
            }

            OnLabelsUpdated(args);
        }

        private void OnLabelsUpdated(TextLabelsCacheEventArgs arg)
        {
            try
            {
                lock (m_lock)
                {
                    // Handlers run while m_lock is held, and callers such as SetSingleLabel
                    // already hold it; exceptions from handlers are logged and swallowed.
                    LabelsUpdated?.Invoke(this, arg);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnLabelsUpdated threw {0}", e));
            }
        }

        #region Non relevant code.

        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("TextLabelsCache", SourceLevels.Warning); 

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_busLabelsFilter.Dispose();
            }
        }

        #endregion
    }
}
