/*
 * Turns a value event into display text for an assigner control. It picks a formatter from the
 * runtime types of the value and prepare arguments, and orders the checks so that earlier matches
 * win. Each instance registers its control in static sets in the constructor and removes it in
 * Dispose. A static display-string callback and ChannelNameDisplayStringChanged use those sets to
 * refresh the registered controls. An instance should be disposed once its control no longer needs
 * refreshing; otherwise the control stays in the sets.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// For generating an AssignerControl's display string from a NetworkTypes.ValueEventArgs and its AssignerProxySinkBase's
    /// LatestValueEventArgs. Note, the generator class needs to be disposed off when not used. Either wrap it in a using block
    /// or explicitly call the Dispose method. (Do not register a finalizer because that would be called when no longer referenced,
    /// when in fact it is likely that the AssignerControl will remain in use.)
    /// </summary>
    public class ValueDisplayStringGenerator : IDisposable
    {
        /// <summary>
        /// Set only when a control is given. It decides whether channel-name option values get
        /// their special text.
        /// </summary>
        private readonly bool m_usingChannelNameOption;

        private bool m_disposed;

        /// <summary>
        /// Runs once before first use, hooking a single refresh-all callback that is shared by
        /// every instance.
        /// </summary>
        static ValueDisplayStringGenerator()
        {
            RealValueEventArgsDisplayStringExtension.RegisterDisplayStringChangedCallback(OnDisplayStringChanged);
        }

        public ValueDisplayStringGenerator(AssignerControl control, bool usingChannelNameOption = false)
        {
            // With a null control, nothing is registered, the channel-name option stays off and
            // m_control stays null. Building strings still works, and Dispose finds nothing to
            // remove.
            if (control == null) return;

            m_control = control;
            // Both sets are hash sets, so a control shared by two generators is held once, and
            // disposing either generator removes it.
            lock (s_allControlsLock) s_allAssignerControls.Add(control);

            m_usingChannelNameOption = usingChannelNameOption;
            if (m_usingChannelNameOption)
            {
                lock (s_channelNameControlsLock) s_channelNameAssignerControls.Add(control);
            }
        }

        /// <summary>
        /// Picks the limit that applies when a value has no units. With only the overall limit
        /// given that limit is used; with both, the smaller wins, so 10 and 8 give 8.
        /// </summary>
        public static int? GetDesiredMaxCharsWhenNoUnits(int? desiredMaxChars = null, int? desiredMaxCharsExcludingUnits = null)
        {
            // With neither limit given, the result is null, meaning no limit.
            if (desiredMaxChars == null) return desiredMaxCharsExcludingUnits;

            if (desiredMaxCharsExcludingUnits == null) return desiredMaxChars;

            return Math.Min(desiredMaxChars.Value, desiredMaxCharsExcludingUnits.Value);
        }

        public string FullDisplayString(ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
        {
            // Passing null for the limit excluding units makes the no-units limit equal
            // desiredMaxChars.
            return BuildValueDisplayString(valueEventArgs, prepareEventArgs, desiredMaxChars, null, displaySuitableForInputDesired).ToString();
        }

        public ValueDisplayText BuildValueDisplayString(ValueEventArgs valueEventArgs, PrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, int? desiredMaxCharsExcludingUnits = null, bool displaySuitableForInputDesired = false)
        {
            // The result is used only by the string-list and DAW LED ring branches further down.
            var desiredMaxCharsWhenNoUnits = GetDesiredMaxCharsWhenNoUnits(desiredMaxChars, desiredMaxCharsExcludingUnits);

            // With no prepare data, the value's own text is used whatever its type. valueEventArgs
            // must be non-null on every path.
            if (prepareEventArgs == null) return new ValueDisplayText(valueEventArgs.ToDisplayString());

            // Any validity other than Valid yields empty text, even before the value type is
            // checked.
            if (prepareEventArgs.OutputValid != OutputValidity.Valid) return new ValueDisplayText(string.Empty);
            
            // Both arguments must be real types. NoScale then skips scaled formatting and shows
            // the raw value text.
            if (valueEventArgs is RealValueEventArgs && prepareEventArgs is RealPrepareEventArgs)
            {
                if (prepareEventArgs.DisplayAs == DisplayAs.NoScale) return new ValueDisplayText(valueEventArgs.ToDisplayString());

                return (valueEventArgs as RealValueEventArgs).RealDisplayString(prepareEventArgs as RealPrepareEventArgs, desiredMaxChars, desiredMaxCharsExcludingUnits, displaySuitableForInputDesired);
            }
            
            // Tested before the general name case. When the option is off, such values go on to
            // the later type tests.
            if (m_usingChannelNameOption && valueEventArgs is ChannelNameOptionDisplayValueEventArgs)
            {
                var text = ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString((ChannelNameOptionDisplayValueEventArgs)valueEventArgs);
                // The same derived text serves as both the long form and the short form.
                return new NameValueDisplayText(text, text) { FormatComponent = ((ChannelNameOptionDisplayValueEventArgs)valueEventArgs).FormatCompString };
            }

            if (valueEventArgs is NameDisplayValueEventArgs)
            {
                var e = valueEventArgs as NameDisplayValueEventArgs;
                return new NameValueDisplayText(e.LongName, e.ShortName) { FormatComponent = e.FormatCompString };
            }

            if (valueEventArgs is BusFeedValueEventArgs)
            {
                return new ValueDisplayText(BusFeedPointNames.FullDisplayName((valueEventArgs as BusFeedValueEventArgs).BusFeedValue));
            }

            if (valueEventArgs is TimecodeValueEventArgs)
            {
                return new ValueDisplayText((valueEventArgs as TimecodeValueEventArgs).Timecode.ToString());
            }

            if (valueEventArgs is StringListValueEventArgs)
            {
                var stringListValueEventArgs = valueEventArgs as StringListValueEventArgs;
                string displayString;
                // With a limit of 8, the first attempt asks for an entry no longer than 8. If that
                // comes back empty, the longest entry is shown, so the text can exceed the limit.
                if (desiredMaxCharsWhenNoUnits != null)
                {
                    displayString = stringListValueEventArgs.StringNotLongerThan(desiredMaxCharsWhenNoUnits.Value);
                    if (displayString.Length == 0) displayString = stringListValueEventArgs.LongestString();
                }
                else
                {
                    displayString = stringListValueEventArgs.LongestString();
                }
                return new ValueDisplayText(displayString);
            }

            if (valueEventArgs is EnumValueEventArgs<SyncSource>)
            {
                return new ValueDisplayText(SyncSourceNames.FullDisplayName((valueEventArgs as EnumValueEventArgs<SyncSource>).EnumValue));
            }

            if (valueEventArgs is EnumValueEventArgs<AesOutputPairSettings.ClockSelection>)
            {
                return new ValueDisplayText(AesOutputPairClockSelectionNames.FullDisplayName((valueEventArgs as EnumValueEventArgs<AesOutputPairSettings.ClockSelection>).EnumValue));
            }

            if (valueEventArgs is EnumValueEventArgs<AesOutputPairSettings.Rate>)
            {
                return new ValueDisplayText(AesOutputPairRateNames.FullDisplayName((valueEventArgs as EnumValueEventArgs<AesOutputPairSettings.Rate>).EnumValue));
            }

            if (valueEventArgs is EffectsRackDspUsageValueEventArgs)
            {
                // The percent helper already returns display text, so its result is returned as
                // is.
                return RealValueEventArgsDisplayStringExtension.PercentDisplayString((valueEventArgs as EffectsRackDspUsageValueEventArgs).PercentageDspUsed);
            }

            if (valueEventArgs is DawLedRingValueEventArgs)
            {
                return new ValueDisplayText(DawLedRingValueEventArgsDisplayHelper.DawLedRingDisplayString(valueEventArgs as DawLedRingValueEventArgs, desiredMaxCharsWhenNoUnits));
            }

            // Types not matched above fall back to their own display text.
            return new ValueDisplayText(valueEventArgs.ToDisplayString());
        }

        /// <summary>
        /// Refreshes every registered control while the lock is held. Constructing or disposing a
        /// generator on another thread waits until all refreshes finish.
        /// </summary>
        static void OnDisplayStringChanged(object sender, EventArgs e)
        {
            lock (s_allControlsLock)
            {
                foreach (var control in s_allAssignerControls)
                {
                    control.RefreshDisplay();
                }
            }
        }

        /// <summary>
        /// Reaches only controls whose generator was created with the channel-name option on.
        /// </summary>
        public static void ChannelNameDisplayStringChanged()
        {
            lock (s_channelNameControlsLock)
            {
                foreach (var control in s_channelNameAssignerControls)
                {
                    control.RefreshDisplay();
                }
            }
        }

        #region Dispose Pattern
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call does nothing because of m_disposed. With disposing false, the instance is
        /// only marked as disposed and nothing is removed from the sets.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    lock (s_allControlsLock) s_allAssignerControls.Remove(m_control);
                    // Removing from the channel-name set even when the control was never added
                    // there has no effect.
                    lock (s_channelNameControlsLock) s_channelNameAssignerControls.Remove(m_control);
                }
                m_disposed = true;
            }
        }

        #endregion Dispose Pattern

        static readonly HashSet<AssignerControl> s_allAssignerControls = new HashSet<AssignerControl>();
        static readonly object s_allControlsLock = new object();

        // Channel name views are updated separately, see AssignerControl.HandleChannelNameAssignerControlUpdates
        static readonly HashSet<AssignerControl> s_channelNameAssignerControls = new HashSet<AssignerControl>();
        /// <summary>
        /// Separate locks let each set be updated without blocking refreshes of the other.
        /// </summary>
        static readonly object s_channelNameControlsLock = new object();

        /// <summary>
        /// Null when the generator was built without a control.
        /// </summary>
        readonly AssignerControl m_control;
    }
}
