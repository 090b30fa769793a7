/*
 * VstAuPluginStore subclass for Logic Pro whose proxy factory creates a LogicProDawPluginProxy
 * from each instantiation's data.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class LogicProPluginStore : VstAuPluginStore


    {
        public LogicProPluginStore(HostInfo info) : base(info) { }

        protected override DawPluginProxy GetPluginProxyInstance(PluginInstantiationData instantiationData)
        {
            return new LogicProDawPluginProxy(instantiationData);
        }
    }
}
