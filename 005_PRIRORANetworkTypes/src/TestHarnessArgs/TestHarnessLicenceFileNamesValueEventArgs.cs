#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

#endregion

namespace PRIRORA.NetworkTypes.TestHarnessArgs
{
    /// <summary>
    /// EventArgs used for firing off the Licence file names that the TestHarness is reading licence keys from
    /// (.\DspEngineLogs\DspLicenses.sslic) or the collective .\DspEngineLogs\DspCollectiveLicenses.sslic.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class TestHarnessLicenceFileNamesValueEventArgs : ValueEventArgs
    {
        #region Properties

        /// <summary>
        /// The list passed in is stored as-is, so later changes by the sender show through. After
        /// the parameterless constructor it stays null unless deserialized.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<string> LicenceFileNames { get; private set; }

        #endregion

        #region Construction

        public TestHarnessLicenceFileNamesValueEventArgs(List<string> fileNames)
        {
            LicenceFileNames = fileNames;
        }

        public TestHarnessLicenceFileNamesValueEventArgs()
        {

        }
        #endregion
    }
}
