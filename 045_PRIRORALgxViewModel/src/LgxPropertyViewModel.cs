namespace PRIRORA.LgxViewModel
{
    using System;
    using NetworkTypes;
    using PropertyNotification;
    using UtilsLib;

    /// <summary>
    /// Holds a value shown from the server and forwards user edits through RequestSetValue instead
    /// of storing them locally.
    /// </summary>
    public abstract class LgxPropertyViewModel<TValue> : LgxServerStateViewModel
    {
        private Action<TValue> m_requestSetValue;
        private Func<TValue> m_getDefaultValue;
        private TValue m_value;

        protected LgxPropertyViewModel()
        {
            // Starts as not valid for input, because no setter delegate has been supplied yet.
            this.RefreshLocalInputValidity();
        }

        /// <summary>
        /// Gets or sets the value of the Action that sets <see cref="Value" />.
        /// It should be called with the new value
        /// whenever <see cref="Value" /> changes.
        /// </summary>
        /// <value>The Action to set <see cref="Value" />, or <c>null</c> if it is null and it should remain that way).</value>
        public Action<TValue> RequestSetValue
        {
            get { return m_requestSetValue; }

            set
            {
                if (m_requestSetValue != value)
                {
                    m_requestSetValue = value;
                    // Local input validity follows whether a setter exists, so it has to be
                    // refreshed whenever the delegate is replaced.
                    this.RefreshLocalInputValidity();
                }
            }
        }

        /// <summary>
        /// Gets or sets the delegate that holds the method to retrieve the default value.
        /// </summary>
        public Func<TValue> GetDefaultValue
        {
            get
            {
                return m_getDefaultValue;
            }
            set
            {
                if (m_getDefaultValue != value)
                {
                    m_getDefaultValue = value;
                }
            }
        }

        /// <summary>
        /// Gets the value of <see cref="Value" />.
        /// </summary>
        /// <value>The value that is gotten.</value>
        public virtual TValue Value
        {
            get { return this.m_value; }

            // The setter never writes m_value; it only asks the server, and the new value appears
            // once it comes back through Display.
            set
            {
                var requestSetValue = this.RequestSetValue;
                PriroraAssert.Assert(requestSetValue != null, "Unexpected attempt to call an unset Action");
                // Edits are dropped when there is no setter or the input is not valid.
                if (requestSetValue != null && this.InputValidity.GetValue() == NetworkTypes.InputValidity.Valid)
                {
                    requestSetValue(value);
                }
            }
        }

        /// <summary>
        /// Gets the value of <see cref="GetDefaultValue" />.
        /// </summary>
        /// <value>The computed default value.</value>
        public virtual TValue DefaultValue
        {
            get
            {
                var getDefaultValue = this.GetDefaultValue;

                // Without a delegate the default is default(TValue), for example 0 for numbers or
                // null for references.
                return getDefaultValue == null ? default(TValue) : getDefaultValue();
            }
        }

        /// <summary>
        /// Gets or sets the Legend.
        /// </summary>
        /// <value>
        /// The Legend.
        /// </value>
        public string Legend { get; set; }

        /// <summary>
        /// Gets or sets the long Legend.
        /// </summary>
        /// <value>The long legend.</value>
        public string LongLegend { get; set; }

        /// <summary>
        /// Refreshes the local input validity.
        /// </summary>
        protected void RefreshLocalInputValidity()
        {
            LocalInputValidity.SetValue(this.RequestSetValue != null ? NetworkTypes.InputValidity.Valid : NetworkTypes.InputValidity.NotValid);
        }

        /// <summary>
        /// Displays the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>True</c> always at this base class level.</returns>
        public virtual bool Display(TValue value)
        {
            // ValueChanged is raised only when the value really differs, so displaying the same
            // value again causes no notifications.
            if (!Equals(this.m_value, value))
            {
                this.m_value = value;
                this.OnValueChanged();
            }

            return true;
        }

#pragma warning disable 1574
        /// <summary>
        /// Occurs when the value of <see cref="Value" /> changes.
        /// </summary>
#pragma warning restore 1574

#pragma warning disable CS0419 // Ambiguous reference in cref attribute
        public new event EventHandler ValueChanged;
#pragma warning restore CS0419 // Ambiguous reference in cref attribute

        protected virtual void OnValueChanged()
        {
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // These may reference other objects that hold circular dependencies with this class preventing the garbage collector from working correctly.
                this.RequestSetValue = null;
                this.GetDefaultValue = null;
                this.ValueChanged = null;
            }

            base.Dispose(canDisposeManagedResources);
        }
    }
}
