/*
 * Runs the scribble labels for one port. Track labels arrive through TextLabelsReceiver and pass
 * to TextLabelsCache, which also gets per-channel auto status, VSelect and fader touch states.
 * Each cache update is dispatched to the handlers registered for that update's LabelDestination.
 * Select-assign mode changes, centre-section function LEDs and Flip button presses decide which
 * destination the cache sends to next and whether send pre/post labels are dropped. The
 * constructor registers all handlers before wiring any events, and everything afterwards is driven
 * by those events.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ControlRoomCore.Daw.HuiScribbles
{
    public class ScribblesManager
        : SelectAssignModeHandler, IDisposable
    //---------------------------------
    {
        readonly int m_portRegular;
        readonly TextLabelsReceiver m_labelsReceiver;
        readonly TextLabelsCache m_labelsCache;
        /// <summary>
        /// Maps each destination to its handlers: TrackName and AutoModeName get one handler each,
        /// while NameValue and TempNameValue get two each, from the channel-mode and send-mode
        /// generators.
        /// </summary>
        readonly Dictionary<LabelDestination, List<IHandlesScribbbleLabels>> m_allScribbleLabels = new Dictionary<LabelDestination, List<IHandlesScribbbleLabels>>();

        readonly DawFunctionStatesHandler m_centreSectionSwitchesHandler;

        #region Tracing
        static private readonly SeverityTraceSource s_trace = new SeverityTraceSource("ScribblesManager", SourceLevels.Warning);
        #endregion Tracing

        public ScribblesManager(int port)
            : base("LabelRedirect.SelAssign", AssignerRegularity.Session, port)
        {
            m_portRegular = port;

            // Handlers are registered first; the generators take this instance as their mode
            // handler.
            AddScribbleHandlers();
            var autoStatus = new PerChanDawFunctionLedStates(m_portRegular, @"LabelRedirect.AutoStatus");
            var vselStates = new PerChanDawFunctionLedStates(m_portRegular, @"LabelRedirect.VSelect");
            var touchStates = new FaderTouchStateFunctions(m_portRegular, @"LabelRedirect.TouchSense");
            m_labelsCache = new TextLabelsCache(m_portRegular, autoStatus, vselStates, touchStates);

            m_labelsReceiver = new TextLabelsReceiver(m_portRegular, @"LabelRedirect.TrackLabel");

            m_centreSectionSwitchesHandler = new DawFunctionStatesHandler(m_portRegular, @"LabelRedirect");

            // The chain runs from a receiver label change to the cache, and from a cache update to
            // OnLabelsCacheUpdated, which feeds the handlers.
            m_labelsReceiver.TextLabelChanged += m_labelsCache.OnTextLabelAndRegularChanged;
            m_labelsCache.LabelsUpdated += OnLabelsCacheUpdated;
            m_centreSectionSwitchesHandler.FunctionActivated += OnFunctionWasActivated;
            m_centreSectionSwitchesHandler.ActiveFunctionSetChanged += OnActiveFunctionSetChanged;

            // Flip button presses arrive on this port's Flip.InputReceive control.
            var flipModeButtonControl = new EventAssignerControl(@"Flip.InputReceive", AssignerRegularity.Session, m_portRegular);
            flipModeButtonControl.DisplayChanged += OnFlipModeButtonInput;
        }

        private void AddScribbleHandlers()
        {
            AddScribbleHandler(LabelDestination.TrackName, new HuiTrackNameFunctions(m_portRegular, @"HuiTrackName", @"HuiTrackActive"));

            var channelNameValueGenerator = new HuiChannelModeNameValueLabelGenerator(m_portRegular, this);
            AddScribbleHandler(LabelDestination.NameValue, channelNameValueGenerator.DefaultNameValueScribHandler);
            AddScribbleHandler(LabelDestination.TempNameValue, channelNameValueGenerator.TempNameValueScribHandler);

            var sendNameValueGenerator = new HuiSendModeNameValueLabelGenerator(m_portRegular, this);
            AddScribbleHandler(LabelDestination.NameValue, sendNameValueGenerator.DefaultNameValueScribHandler);
            AddScribbleHandler(LabelDestination.TempNameValue, sendNameValueGenerator.TempNameValueScribHandler);

            AddScribbleHandler(LabelDestination.AutoModeName, new AutomationStatusFunctions(m_portRegular));
        }

        private void AddScribbleHandler(LabelDestination destination, IHandlesScribbbleLabels handler)
        {
            List<IHandlesScribbbleLabels> handlers;
            // Creates the list on first use, so several handlers can share one destination.
            if (!m_allScribbleLabels.TryGetValue(destination, out handlers))
            {
                handlers = new List<IHandlesScribbbleLabels>();
                m_allScribbleLabels[destination] = handlers;
            }
            handlers.Add(handler);
        }

        void OnActiveFunctionSetChanged(object sender, EventArgs e)
        {
            // A lit Alt routes numeric readouts to TempNameValue; otherwise a null destination is
            // passed. The cache is told only when this result differs from its current setting.
            var showRouteNumReadout = m_centreSectionSwitchesHandler.CurrentActiveFunctions.Contains(HuiFunctionType.Alt);
            if (showRouteNumReadout != m_labelsCache.RoutingNumericTextLabels)
            {
                m_labelsCache.SetRouteNumericTextLabelsToNewTempDestination(showRouteNumReadout ? LabelDestination.TempNameValue : new LabelDestination?());
            }

            // SendMute may have toggled, so discarding is re-evaluated on every set change.
            UpdateSendLabelDiscarding();
        }

        void OnFunctionWasActivated(object sender, EventArgs e)
        //-----------------------------------------------------
        {
            // Monitor, Groups and AutoMode activate bus labels at TempNameValue with the
            // LabelsOnly update type, whereas send modes in OnSelectAssignModeChanged use
            // LabelsAndVPots.
            if ((m_centreSectionSwitchesHandler.LastActivatedFunction == HuiFunctionType.Monitor) ||
                (m_centreSectionSwitchesHandler.LastActivatedFunction == HuiFunctionType.Groups) ||
                (m_centreSectionSwitchesHandler.LastActivatedFunction == HuiFunctionType.AutoMode))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnFunctionWasActivated got {m_centreSectionSwitchesHandler.LastActivatedFunction} for port {m_portRegular}");
                m_labelsCache.ActivateBusLabelReceive(LabelDestination.TempNameValue, BusLabelsFilter.UpdateType.LabelsOnly);
            }
        }

        protected override void OnSelectAssignModeChanged()
        //------------------------
        {
            base.OnSelectAssignModeChanged();
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnCurrentSelectAssignModeChanged called with Current={CurrentSelectAssignMode} Last={PreviousSelectAssignMode} for port {m_portRegular}");
            // Branches are tested in order: unsupported, entering Flip, leaving Flip, then send
            // modes. A change from Flip to SendA therefore takes the leaving branch and activates
            // send labels there.
            if (SelectAssignModeEx.IsUnsupportedMode(CurrentSelectAssignMode))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"OnCurrentSelectAssignModeChanged got {CurrentSelectAssignMode} mode, which is currently unsupported!");
            }
            else if (CurrentSelectAssignMode == SelectAssignMode.Flip)
            {
                s_trace.TraceInformation($"OnCurrentSelectAssignModeChanged entering Flip mode for port {m_portRegular}");
                // Entering Flip sends cached names to the name/value scribbles and shows FLIP on
                // every track-name label.
                m_labelsCache.SendAnyCachedNamesToLabelDestination(LabelDestination.NameValue, true);
                SetTrackNameFlipLabels(inFlip: true);
            }
            else if (PreviousSelectAssignMode == SelectAssignMode.Flip)
            {
                s_trace.TraceInformation($"OnCurrentSelectAssignModeChanged leaving Flip mode for port {m_portRegular}");
                // Leaving Flip blanks the track-name labels first, then resends cached names to
                // TrackName so they replace the blanks.
                SetTrackNameFlipLabels(inFlip: false);
                m_labelsCache.SendAnyCachedNamesToLabelDestination(LabelDestination.TrackName, true);
                if (CurrentSelectAssignMode.IsSendBus())
                {
                    s_trace.TraceInformation($"OnCurrentSelectAssignModeChanged activating Send mode {CurrentSelectAssignMode} for port {m_portRegular}");
                    m_labelsCache.ActivateBusLabelReceive(LabelDestination.TempNameValue, BusLabelsFilter.UpdateType.LabelsAndVPots);
                }
            }
            else if (CurrentSelectAssignMode.IsSendBus())
            {
                s_trace.TraceInformation($"OnCurrentSelectAssignModeChanged activating Send mode {CurrentSelectAssignMode} for port {m_portRegular}");
                m_labelsCache.ActivateBusLabelReceive(LabelDestination.TempNameValue, BusLabelsFilter.UpdateType.LabelsAndVPots);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"OnCurrentSelectAssignModeChanged with mode cur={CurrentSelectAssignMode} last={PreviousSelectAssignMode}");
            }

            // Runs after every mode change, whichever branch was taken.
            UpdateSendLabelDiscarding();
        }

        private void UpdateSendLabelDiscarding()
        {
            // In Flip or a send mode, pre/post labels are dropped unless SendMute is lit; for
            // example, SendB mode with SendMute lit gives false and without it gives true. Other
            // modes never drop them.
            if ((CurrentSelectAssignMode == SelectAssignMode.Flip) || CurrentSelectAssignMode.IsSendBus())
            {
                m_labelsCache.DiscardingSendPrePostLabels = !m_centreSectionSwitchesHandler.CurrentActiveFunctions.Contains(HuiFunctionType.SendMute);
            }
            else
            {
                m_labelsCache.DiscardingSendPrePostLabels = false;
            }
        }

        void OnFlipModeButtonInput(object sender, ValueEventArgs arg)
        {
            var switchEvent = arg as SwitchValueEventArgs;
            // Only presses count; releases and non-switch values are ignored.
            if ((switchEvent != null) && (switchEvent.SwitchValue == SwitchEventType.Press))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"OnFlipModeButtonInput got Flip button press in mode {CurrentSelectAssignMode} for port {m_portRegular}");
                if (CurrentSelectAssignMode.IsValid())
                {
                    // Outside Flip, a press sends flip labels to NameValue. In Flip, it switches
                    // them back to TrackName only if the default destination is NameValue;
                    // otherwise it does nothing.
                    if (CurrentSelectAssignMode != SelectAssignMode.Flip)
                    {
                        m_labelsCache.ActivateFlipLabelReceive(LabelDestination.NameValue);
                    }
                    else if ((CurrentSelectAssignMode == SelectAssignMode.Flip) && (m_labelsCache.DefaultLabelDestination == LabelDestination.NameValue))
                    {
                        m_labelsCache.ActivateFlipLabelReceive(LabelDestination.TrackName);
                    }
                }
            }
        }

        void OnLabelsCacheUpdated(object sender, TextLabelsCacheEventArgs e)
        {
            // A handler gets labels only when the label count matches its LabelRegulars count.
            // Labels pair with regulars by position, so with eight labels labels[0] goes to the
            // first regular. A handler with a different count is skipped entirely.
            var labels = e.Labels.ToArray();
            List<IHandlesScribbbleLabels> handlers;
            if (m_allScribbleLabels.TryGetValue(e.LabelDestination, out handlers))
            {
                foreach (var handler in handlers)
                {
                    if (labels.Length == handler.LabelRegulars.Count)
                    {
                        int index = 0;
                        foreach (var regular in handler.LabelRegulars)
                        {
                            var text = labels[index];
                            // Null labels are skipped, but the index still advances so later
                            // labels keep their positions.
                            if (text == null)
                            {
                                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                             $"OnLabelsCacheUpdated: label was null for {e.LabelDestination} idx {index} on port {m_portRegular}");
                            }
                            else
                            {
                                handler.HandleScribbleLabel(regular, text);
                            }
                            ++index;
                        }
                    }
                }
            }
        }

        private void SetTrackNameFlipLabels(bool inFlip)
        {
            // The indexer relies on AddScribbleHandlers having registered a TrackName handler;
            // without one it throws KeyNotFoundException.
            foreach (var handler in m_allScribbleLabels[LabelDestination.TrackName])
            {
                foreach (var regular in handler.LabelRegulars)
                {
                    // Leaving Flip writes empty strings, which also turn the track-active LED Off
                    // in HuiTrackNameFunctions.
                    handler.HandleScribbleLabel(regular, inFlip ? "FLIP" : "");
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// Dispose of this object and suppress finalisation.
        /// </summary>
        public void Dispose()
        //-------------------
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of this object.
        /// </summary>
        /// <param name="disposing">True to dispose managed resources and false to dispose all resources.</param>
        protected virtual void Dispose(bool disposing)
        //-------------------------
        {
            if (disposing)
            {
                // Only the labels cache is disposed, and Dispose(false) does nothing.
                m_labelsCache.Dispose();
            }
        }
        #endregion IDisposable
    }
}
