namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Part of a <see cref="PRIRORA.NetworkTypes.ScaleCollection"/>.
    /// </summary>
    public class Scale
    {
        /// <summary>
        /// The value is never null; both the setter and the constructor turn null into an empty
        /// string.
        /// </summary>
        private string m_value = "";

        /// <summary>
        /// A string that may but should not necessarily contain
        /// square bracket placeholders for a numerical value.
        /// </summary>
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                if (null == value)
                {
                    value = string.Empty;
                }
                m_value = value;
            }
        }

        public Scale()
        {
        }

        /// <summary>
        /// A null argument is stored as an empty string, so Value is never null.
        /// </summary>
        public Scale(string value)
        {
            if (null == value)
            {
                value = string.Empty;
            }
            m_value = value;
        }
    }
}
