/*
 * Appends a name value's format component to its long or short name with one space between them,
 * and adds nothing when the component is empty; e.g. "Gain" and "dB" give "Gain dB".
 */
namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class RepresentsNameValueExtensions
    {
        public static string BuildLongNameWithFormatSuffix(this IRepresentsNameValue nameValue)
        {
            return nameValue.LongName + nameValue.ExtractAppendableFormatComponent();
        }

        public static string BuildShortNameWithFormatSuffix(this IRepresentsNameValue nameValue)
        {
            return nameValue.ShortName + nameValue.ExtractAppendableFormatComponent();
        }

        public static string ExtractAppendableFormatComponent(this IRepresentsNameValue nameValue)
        {
            var format = nameValue.FormatComponent;
            return format.Length > 0 ? $" {format}" : string.Empty;
        }
    }
}
