using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes.Enums.DawControl
{

    public static class PluginHostEx
    {
        /// <summary>
        /// Used for each lookup. Adding a new PluginHost value needs an entry here if it should
        /// count as VST3/AU.
        /// </summary>
        private static readonly HashSet<PluginHost> s_vst3AuPluginHosts = new HashSet<PluginHost>
                                                                   {
                                                                       PluginHost.Cubase,
                                                                       PluginHost.AbletonLive,
                                                                       PluginHost.StudioOne,
                                                                       PluginHost.BitwigStudio,
                                                                       PluginHost.Reason,
                                                                       PluginHost.Reaper,
                                                                       PluginHost.FruityLoops,
                                                                       PluginHost.Cakewalk,
                                                                       PluginHost.DigitalPerformer,
                                                                       PluginHost.Ardour,
                                                                       PluginHost.GenericDawHost,
                                                                   };

        /// <summary>
        /// The majority of DAWs support the VST3 and AU formats.
        /// </summary>
        /// <param name="host"></param>
        /// <returns>if this host supports Vst3 and Au</returns>
        public static bool IsVst3AuPluginHost(this PluginHost host)
        {
            return s_vst3AuPluginHosts.Contains(host);
        }

        /// <summary>
        /// This affects the which groups the Monitor Send follows when in the J Array
        /// </summary>
        /// <param name="host"></param>
        /// <returns>if this host use the unnumbered special tracks</returns>
        public static bool IsVst3WithUnNumberedSpecialTracks(this PluginHost host)
        {
            // A fixed check separate from the set above. All three hosts are also in the VST3/AU
            // set.
            return host == PluginHost.Cubase ||
                   host == PluginHost.StudioOne ||
                   host == PluginHost.Reaper;
        }
    }

}
