namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
    using AssignerLib;
    using NetworkTypes;
    using PRIRORA.AudioServer.Common.ProcessingBlockLib;

    /// <summary>
    /// A solo bus processing block which feeds a monitor bus and masks that monitor bus with the solo bus while any solo is active.
    /// </summary>
    internal class MonitorFeedingSoloBusProcessingBlock : SoloBusProcessingBlock
    {
        /// <summary>
        /// The regularity of the fed monitor bus.
        /// </summary>
        private readonly AssignerRegularity m_fedMonitorBusRegularity;

        /// <summary>
        /// The regular of the fed monitor bus.
        /// </summary>
        private readonly int m_fedMonitorBusRegular;

        /// <summary>
        /// Reports formatting changes of this solo bus.
        /// </summary>
        private readonly PRIRORA.ControlRoomCore.AudioServer.PathLib.SignalFlowPathFormattingReporter m_soloBusFormatReporter;

        /// <summary>
        /// Reports formatting changes of the fed monitor bus as a routing destination.
        /// </summary>
        private readonly PRIRORA.ControlRoomCore.AudioServer.BusFeeds.RoutingDestPathFormattingReporter m_monitorBusFormatReporter;

        /// <summary>
        /// The legs of this solo bus, if any.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier> m_soloBusLegIdentifiers;

        /// <summary>
        /// The legs of the feeding monitor bus, if any.
        /// </summary>
        private System.Collections.Generic.IReadOnlyList<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier> m_monitorDestBusLegIdentifiers;

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public MonitorFeedingSoloBusProcessingBlock(AssignerRegularity regularity, int regular, AssignerRegularity fedMonitorBusRegularity, int fedMonitorBusRegular)
            : base(regularity, regular)
        {
            m_fedMonitorBusRegularity = fedMonitorBusRegularity;
            m_fedMonitorBusRegular = fedMonitorBusRegular;

            // This bus feed routes the solo bus into the fed monitor bus, using the default
            // routing pan section.
            var busFeed = new PRIRORA.ControlRoomCore.AudioServer.BusFeeds.BusFeed(this, m_fedMonitorBusRegularity, m_fedMonitorBusRegular);
            busFeed.UseDefaultRoutingPanSection();

            m_soloBusFormatReporter = new PRIRORA.ControlRoomCore.AudioServer.PathLib.SignalFlowPathFormattingReporter(regularity, regular);
            m_soloBusFormatReporter.FormattingChanged += this.SoloBusFormatOrFormatComponentChanged;

            m_monitorBusFormatReporter = new PRIRORA.ControlRoomCore.AudioServer.BusFeeds.RoutingDestPathFormattingReporter(fedMonitorBusRegularity, fedMonitorBusRegular);
            m_monitorBusFormatReporter.FormattingChanged += this.MonitorBusFormatOrFormatComponentChanged;

            // Get legs from currently configured format(s).
            SoloBusFormatOrFormatComponentChanged(this, System.EventArgs.Empty);
            MonitorBusFormatOrFormatComponentChanged(this, System.EventArgs.Empty);
        }

        private void MonitorBusFormatOrFormatComponentChanged(object sender, System.EventArgs e)
        {
            UpdateMonitorBusLegInfo();
        }

        private void SoloBusFormatOrFormatComponentChanged(object sender, System.EventArgs e)
        {
            UpdateSoloBusLegInfo();
        }

        private void UpdateMonitorBusLegInfo()
        {
            var numMonitorBusFeedLegs = m_monitorBusFormatReporter.NumLegsControlledAsRoutingDest;

            // A null list compares unequal to any count, so the first call always builds the list,
            // even for zero legs.
            if (numMonitorBusFeedLegs != m_monitorDestBusLegIdentifiers?.Count)
            {
                System.Collections.Generic.List<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier> destIndexedLegs = new System.Collections.Generic.List<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier>();
                for (int legIndex = 0; legIndex < numMonitorBusFeedLegs; ++legIndex)
                {
                    destIndexedLegs.Add(new PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier(m_fedMonitorBusRegularity, m_fedMonitorBusRegular, legIndex));
                }

                // The old legs are unmasked before being replaced, so no crosspoint stays masked
                // under a leg layout that has been removed.
                UpdateSoloToMonitorBusMasking(false); // Always cancel masking by removing our current monitor destination legs before changing them.
                m_monitorDestBusLegIdentifiers = destIndexedLegs;
                UpdateSoloToMonitorBusMasking(AnySoloActive); // reinstate masking with new legs, if we should!
            }
        }

        private void UpdateSoloBusLegInfo()
        {
            var numSoloBusLegs = m_soloBusFormatReporter.NumLegsControlled;

            // The list is rebuilt only when the number of legs changes. A change that keeps the
            // count but alters the layout keeps the existing identifiers.
            if (numSoloBusLegs != m_soloBusLegIdentifiers?.Count)
            {
                System.Collections.Generic.List<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier> destIndexedLegs = new System.Collections.Generic.List<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier>();
                for (int legIndex = 0; legIndex < numSoloBusLegs; ++legIndex)
                {
                    destIndexedLegs.Add(new PRIRORA.ControlRoomCore.AudioServer.BusFeeds.GainMatrixGainApplier.LegIdentifier(Regularity, Regular, legIndex));
                }

                UpdateSoloToMonitorBusMasking(false); // Always cancel masking by removing our current solo bus legs before changing them.
                m_soloBusLegIdentifiers = destIndexedLegs;
                UpdateSoloToMonitorBusMasking(AnySoloActive); // reinstate masking with new legs, if we should!
            }
        }

        private void UpdateSoloToMonitorBusMasking(bool applySoloBusToMonitorBus)
        {
            // Both fields are copied to locals so the null check and the call see the same lists.
            var soloBusLegIdentifiers = m_soloBusLegIdentifiers;
            var monitorDestBusLegIdentifiers = m_monitorDestBusLegIdentifiers;

            // Until both leg lists are known, masking requests are dropped. The next leg update
            // reapplies the current solo state.
            if (soloBusLegIdentifiers != null && monitorDestBusLegIdentifiers != null)
            {
                PRIRORA.UtilsLib.Singleton<PRIRORA.ControlRoomCore.AudioServer.BusFeeds.MixerGainApplier>.Instance.ApplyCrosspointMonitorSolo(
                    soloBusLegIdentifiers, monitorDestBusLegIdentifiers, applySoloBusToMonitorBus);
            }
        }

        protected override void UpdateOnSoloActiveStateChanged()
        {
            // The fed monitor bus is masked while any solo is active and unmasked when the last
            // solo clears.
            UpdateSoloToMonitorBusMasking(AnySoloActive);
        }
    }

    /// <summary>
    /// A processing block controlling the solo bus of a console.
    /// </summary>
    internal class SoloBusProcessingBlock : ProcessingBlock
    {
        private static readonly string[] s_soloActiveLegends = { "Solo", "Solo Active" };

        private static readonly string[] s_soloClearLegends = { "S", "SClr", "Solo Clear" };

        /// <summary>
        /// This holds the distinct active sources. Adding a source twice or removing an absent one
        /// changes nothing.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<ISoloSource> m_activeSoloSources;

        private readonly object m_activeSoloLock;

        protected bool AnySoloActive { get; private set; }

        private readonly ReadonlyLedAssignerFunction m_soloActiveAssignerFunction;

        private readonly LedEventTriggerSwitchAssignerFunction m_soloClearAssignerFunction;

        public SoloBusProcessingBlock(AssignerRegularity regularity, int regular) : base(regularity, regular, AutoSection.Monitoring, LedColourType.FixedColour, false, false)
        {
            m_activeSoloSources = new System.Collections.Generic.HashSet<ISoloSource>();
            m_activeSoloLock = new object();

            StoreAssignerFunction(
                m_soloActiveAssignerFunction = new ReadonlyLedAssignerFunction(
                    "SoloActive", regularity, regular, 0, LedStatus.Off, s_soloActiveLegends, LedColourType.FixedColour));
            StoreAssignerFunction(
                m_soloClearAssignerFunction = new LedEventTriggerSwitchAssignerFunction(
                    "SoloClear", regularity, regular, 0, s_soloClearLegends, ClearActiveSolos, LedStatus.FlashingOn, LedStatus.Off, LedColourType.FixedColour));
        }


        private void ClearActiveSolos()
        {
            ISoloSource[] activeSources;
            lock (m_activeSoloLock)
            {
                // The set is copied under the lock so ClearSolo can call RemoveSoloAsActive, which
                // changes the set, without changing the collection being looped over.
                activeSources = System.Linq.Enumerable.ToArray(m_activeSoloSources); // this might not matter for the set, but it feels safer.
            }
            foreach (var source in activeSources)
            {
                source.ClearSolo();
            }
        }

        public void StoreSoloAsActive(ISoloSource soloSource)
        {
            lock (m_activeSoloLock)
            {
                m_activeSoloSources.Add(soloSource);
            }

            UpdateSoloActiveState();
        }

        public void RemoveSoloAsActive(ISoloSource soloSource)
        {
            lock (m_activeSoloLock)
            {
                m_activeSoloSources.Remove(soloSource);
            }

            UpdateSoloActiveState();
        }

        /// <summary>
        /// If our active solo status has changed, reflect that in our control.
        /// </summary>
        private void UpdateSoloActiveState()
        {
            bool newState;
            bool stateChanged = false;
            lock (m_activeSoloLock)
            {
                // The change is worked out under the lock, so concurrent callers agree on a single
                // transition. The display and subclass updates happen outside the lock.
                newState = m_activeSoloSources.Count > 0;
                if (AnySoloActive != newState)
                {
                    AnySoloActive = newState;
                    stateChanged = true;
                }
            }

            // The displays and the subclass hook are only updated on a real false/true transition,
            // not on every add or remove.
            if (stateChanged)
            {
                m_soloActiveAssignerFunction.SendLedValueToDisplays(newState ? LedValueEventArgs.On : LedValueEventArgs.Off);
                m_soloClearAssignerFunction.SetReleasedLedStatus(newState ? LedStatus.On : LedStatus.Off);
                UpdateOnSoloActiveStateChanged();
            }
        }

        /// <summary>
        /// Sublcasses can override this to do a further check when our local state changes.
        /// </summary>
        protected virtual void UpdateOnSoloActiveStateChanged()
        {
        }
    }
}
