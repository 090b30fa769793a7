/*
 * Abstract contract class for IRepresentsNameValue under System.Diagnostics.Contracts, excluded
 * from coverage. Its members only return empty strings and carry no contract conditions.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    [ExcludeFromCodeCoverage()]
    [ContractClassFor(typeof(IRepresentsNameValue))]
    abstract class RepresentsNameValueContract : IRepresentsNameValue
    {
        #region IRepresentsNameValue Members

        public string LongName
        {
            get { return string.Empty; }
        }

        public string ShortName
        {
            get { return string.Empty; }
        }

        public string FormatComponent
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
