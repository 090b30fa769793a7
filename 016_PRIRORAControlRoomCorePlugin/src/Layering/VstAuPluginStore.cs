/*
 * ConnectedDawPluginStore whose proxy factory turns each instantiation's data into a
 * VstAuDawPluginProxy; everything else comes from the base.
 */
namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class VstAuPluginStore : ConnectedDawPluginStore


    {
        public VstAuPluginStore(HostInfo info) : base(info) { }


        protected override DawPluginProxy GetPluginProxyInstance(PluginInstantiationData instantiationData)
        {
            return new VstAuDawPluginProxy(instantiationData);
        }
    }
}
