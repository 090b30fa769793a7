/*
 * Holds a formatted value and its unit suffix, and joins them for display with or without a space
 * between.
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class ValueDisplayText
    {
        private readonly string m_value;
        private bool m_separateUnitsWithSpace;
        private string m_unitSuffix = string.Empty;

        public ValueDisplayText(string value)
        {
            this.m_value = value;
        }

        public string Value => this.m_value;

        public string Units { get; set; }

        public string UnitsSuffix
        {
            get => this.m_unitSuffix;
            set => this.m_unitSuffix = value;
        }

        public bool SeparateUnitsWithSpace
        {
            get => this.m_separateUnitsWithSpace;
            set => this.m_separateUnitsWithSpace = value;
        }

        public override string ToString()
        {
            // Uses UnitsSuffix, not Units; e.g. value "12" with suffix "dB" prints "12 dB" with
            // spacing on and "12dB" with it off.
            return this.m_separateUnitsWithSpace ? $"{this.Value} {this.UnitsSuffix}" : $"{this.Value}{this.UnitsSuffix}";
        }
    }
}
