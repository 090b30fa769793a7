/*
 * Carries a map from feature to licensed state as an event payload; features absent from the map
 * read as not licensed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.LicenceManagerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    [DataContract]
    [ProtoContract]
    public class LicensedFeaturesValueEventArgs : ValueEventArgs
    {
        [DataMember][ProtoMember(1)] private Dictionary<LicenceFeatures.LicensedFeature, bool> m_licensedFeatures;

        public LicensedFeaturesValueEventArgs(Dictionary<LicenceFeatures.LicensedFeature, bool> licensedFeatures)
        {
            // Keeps the caller's dictionary itself, not a copy, so later changes to it show
            // through IsFeatureLicensed.
            m_licensedFeatures = licensedFeatures;
        }

        public LicensedFeaturesValueEventArgs()
        {
            // An empty map makes every feature read as unlicensed.
            m_licensedFeatures = new Dictionary<LicenceFeatures.LicensedFeature, bool>();
        }

        public bool IsFeatureLicensed(LicenceFeatures.LicensedFeature feature)
        {
            return ((IReadOnlyDictionary<LicenceFeatures.LicensedFeature, bool>)m_licensedFeatures).TryGetValueOrDefault(feature, false);
        }
    }
}
