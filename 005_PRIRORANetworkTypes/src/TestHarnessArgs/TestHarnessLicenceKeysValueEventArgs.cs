#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

#endregion

namespace PRIRORA.NetworkTypes.TestHarnessArgs
{
    /// <summary>
    /// EventArgs used for firing off the Licence keys that the TestHarness is reading from the licence file
    /// (.\DspEngineLogs\DspLicenses.sslic) or the collective .\DspEngineLogs\DspCollectiveLicenses.sslic.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TestHarnessLicenceKeysValueEventArgs : ValueEventArgs
    {
        #region Properties

        /// <summary>
        /// This list is kept by reference, not copied, and it remains null when built without
        /// arguments.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<string> LicenceKeys { get; private set; }

        #endregion

        #region Construction

        public TestHarnessLicenceKeysValueEventArgs(List<string> keys)
        {
            LicenceKeys = keys;
        }

        public TestHarnessLicenceKeysValueEventArgs()
        {

        }
        #endregion
    }
}
