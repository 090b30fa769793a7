/*
 * Plain event arguments, not marked for serialization, carrying one endpoint connection or a list
 * of them, both set only through the constructor.
 */
using System.Globalization;
using System.Text;

namespace PRIRORA.NetworkTypes
{
    public class ConnectionEventArgs : System.EventArgs
    {
        public ConnectionEventArgs(EndpointConnectionData connection)
        {
            Connection = connection;
        }

        public EndpointConnectionData Connection { get; private set; }
    }

    public class ConnectionListEventArgs : System.EventArgs
    {
        public ConnectionListEventArgs(System.Collections.Generic.List<EndpointConnectionData> connectionlist)
        {
            ConnectionList = connectionlist;
        }

        public System.Collections.Generic.List<EndpointConnectionData> ConnectionList { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Each connection's text is followed by \n\r. An empty list gives an empty string, and
            // a null list throws.
            ConnectionList.ForEach(c => sb.AppendFormat(CultureInfo.InvariantCulture, "{0}\n\r", c.ToString()));
            return sb.ToString();
        }
    }
}
