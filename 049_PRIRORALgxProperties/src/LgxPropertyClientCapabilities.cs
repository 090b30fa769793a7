using ProtoBuf;

namespace PRIRORA.LgxProperties
{
    /// <summary>
    /// The message a client sends with EMET_ClientCapabilities. Only the proto file exporter
    /// names it, so it carries no fields here.
    /// </summary>
    [ProtoContract]
    public class LgxPropertyClientCapabilities
    {
    }
}
