/*
 * Pairs a long name, held as the base ValueDisplayText value, with a short name and an optional
 * format component that is appended only when it is non-empty.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    /// <summary>
    /// Display text in which the Value is a 'long' name, accompanied by a shorter name,
    /// and an associated format component string.
    /// </summary>
    public class NameValueDisplayText : ValueDisplayText, IRepresentsNameValue
    {
        private readonly string m_shortName;

        /// <summary>
        /// Starts empty, so LongNameWithFormatComponent returns the long name alone until a
        /// component is set. Null is rejected by assertion.
        /// </summary>
        private string m_formatComponent = string.Empty;

        public NameValueDisplayText(string longName, string shortName)
            : base(longName)
        {
            PriroraAssert.Assert(longName != null);
            PriroraAssert.Assert(shortName != null);
            m_shortName = shortName;
        }

        #region IRepresentsNameValue Members

        public string LongName
        {
            get { return Value; }
        }

        public string ShortName
        {
            get { return m_shortName; }
        }

        public string FormatComponent
        {
            get
            {
                return m_formatComponent;
            }
            set
            {
                PriroraAssert.Assert(value != null);
                m_formatComponent = value;
            }
        }

        public string LongNameWithFormatComponent
        {
            get
            {
                // A long name of Gain with the component dB gives Gain dB, while an empty
                // component adds no trailing space.
                return (FormatComponent.Length > 0) ? LongName + " " + FormatComponent : LongName;
            }
        }

        #endregion

        /// <summary>
        /// Returns the long name without the format component.
        /// </summary>
        public override string ToString()
        {
            return LongName;
        }
    }
}
