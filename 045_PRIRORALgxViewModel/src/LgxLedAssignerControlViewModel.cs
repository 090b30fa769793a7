namespace PRIRORA.LgxViewModel
{
    using DisplayUtils;

    using LgxProperties;

    using NetworkTypes;

    /// <summary>
    /// Class to display the state of a LED loggix.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This view model exposes two different methods of displaying a LED's state;
    /// <list type="number">
    /// <item>
    /// <description><inheritdoc cref="P:BoolLedState"/></description>
    /// </item>
    /// <item>
    /// <description><inheritdoc cref="P:Status"/></description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class LgxLedAssignerControlViewModel : LgxAssignerControlViewModel
    {
        /// <summary>
        /// Gets a <c>bool</c> representation of the LED state. An active LED is <c>true</c>, an inactive or <see cref="P:Status"/> that is unusable for the purpose of LED state are <c>false</c>.
        /// </summary>
        /// <seealso cref="SetBoolLedState" />
        public LgxProperty<bool> BoolLedState { get; }

        /// <summary>
        /// Gets a location to store the LED state received from the model.
        /// </summary>
        protected LgxProperty<LedStatus> Status { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LgxLedAssignerControlViewModel"/> class.
        /// </summary>
        public LgxLedAssignerControlViewModel()
        {
            AddProperty(BoolLedState = new LgxProperty<bool>(), nameof(BoolLedState));
            AddProperty(Status = new LgxProperty<LedStatus>(), nameof(Status));
        }

        /// <summary>
        /// Sets <see cref="BoolLedState"/> based on the provided LED state.
        /// </summary>
        /// <param name="newValue">The new LED state value.</param>
        /// <seealso cref="BoolLedState"/>
        /// <remarks>
        /// It is recommended that any derived view models use this method when modifying the LED state. This will offer the
        /// most flexibility to both derived view models as well as view layer bindings.
        /// </remarks>
        protected void SetBoolLedState(LedStatus newValue)
        {
            // Both Off and the default LedStatus count as off; every other status counts as lit.
            BoolLedState.SetValue(newValue != LedStatus.Off && newValue != default(LedStatus));
        }

        protected override void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
            // An invalid output forces the LED dark so a stale lit state is not left on screen.
            if (prepareEventArgs.OutputValid != OutputValidity.Valid)
            {
                SetBoolLedState(LedStatus.Off);
                Status.SetValue(LedStatus.Off);
            }
        }

        protected override void HandleDisplay(ValueEventArgs valueEventArgs)
        {
            LedValueEventArgs ledValueEventArgs = valueEventArgs as LedValueEventArgs;

            // Display events are ignored while the output is not valid, so they cannot relight an
            // LED that HandlePrepare turned dark.
            if (ledValueEventArgs != null && this.OutputValid.GetValue() == OutputValidity.Valid)
            {
                // The shown colour is derived from the event colour together with the current
                // BaseColour.
                LedColourType mainColour = LedColour.GetDisplayColour(ledValueEventArgs.MainColour, this.BaseColour.GetValue());

                // The bool state is set through SetBoolLedState so derived classes and bindings
                // share one rule for what counts as lit.
                SetBoolLedState(ledValueEventArgs.LedStatus);

                MainColour.SetValue(mainColour);
                Status.SetValue(ledValueEventArgs.LedStatus);
            }
        }
    }
}
