/*
 * Runs the DSP protocol layer against an in-memory link. Two item-number types supply static
 * tables of valid indices and message codes. Two managers wrap stores over a TestDspConnection,
 * and TestDspRig registers them once in the process-wide DspManagerStore before answering the
 * version handshake. Outgoing messages are captured as byte copies in Sent, and replies go in as
 * raw little-endian bytes, built by DspBytes or written out by hand. The tests cover a coefficient
 * sent from an assigner switch, sends held back until the versions are agreed, a parameter
 * requested from and set by the processor, and refusal of a retired number and an unlisted index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SimpleControlProtocol;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspCoefficientMessages;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.SimpleControlProtocol.Utils;
using PRIRORA.UtilsLib;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// Values become the item numbers on the wire: PowerRail is 3 and OutputTrim is 4, as the
    /// expected messages below show.
    /// </summary>
    internal enum TestDspCoefficients : ushort { PowerRail = 3, OutputTrim = 4, Retired = 5 }

    internal enum TestDspParameters : ushort { Phantom = 40 }

    /// <summary>
    /// Item numbers as the PRIRORA 12's (032) are built: static tables of valid indices and codes,
    /// indices from the regular through DspIndexMapUtils, everything on unit 1.
    /// </summary>
    internal sealed class TestDspCoefficientNumber : DspItemNumber<TestDspCoefficients>
    {
        /// <summary>
        /// Fills the base class's static tables, which decide which numbers can be constructed and
        /// which indices resolve.
        /// </summary>
        static TestDspCoefficientNumber()
        {
            // PowerRail takes any index from 0 to 63, but OutputTrim takes only index 2.
            s_validIndices = new Dictionary<TestDspCoefficients, HashSet<int>>
            {
                { TestDspCoefficients.PowerRail, Enumerable.Range(0, 64).ToHashSet() },
                { TestDspCoefficients.OutputTrim, new HashSet<int> { 2 } },
            };
            s_sendMessageCodes = new Dictionary<TestDspCoefficients, DspMessageCodes>
            {
                { TestDspCoefficients.PowerRail, DspMessageCodes.COEFFICIENT_UPDATE_BOOL },
                { TestDspCoefficients.OutputTrim, DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN },
            };
            // Left empty: no coefficient code is listed for receiving.
            s_receiveMessageCodes = new Dictionary<TestDspCoefficients, DspMessageCodes>();
            // A number listed here cannot be constructed; the last test expects an
            // ArgumentException.
            s_invalidItemNumbers = new HashSet<TestDspCoefficients> { TestDspCoefficients.Retired };
        }

        public TestDspCoefficientNumber(TestDspCoefficients itemNumber) : base(itemNumber)
        {
        }

        /// <summary>
        /// The enum value itself is the number sent, so PowerRail goes out as 3.
        /// </summary>
        public override ushort ItemNumberShort => (ushort)ItemNumber;

        /// <summary>
        /// Maps a regular to its index: regular 3 gives index 2 and regular 6 gives 5, as the tests
        /// below show. Every item goes to unit 1, the unit both managers are registered under.
        /// </summary>
        protected override void CalculateItemIndicesAndUnits(AssignerRegularity regularity, int regular, int instanceNumber, out IReadOnlyList<ushort> indices, out IReadOnlyList<int> unitNumbers)
        {
            // Empty maps leave the default mapping unchanged for every regularity.
            DspIndexMapUtils.GetDefaultDspIndices(regularity, regular, instanceNumber, out indices,
                new Dictionary<AssignerRegularity, int>(), new Dictionary<AssignerRegularity, double>(), new Dictionary<AssignerRegularity, int>());
            unitNumbers = new List<int> { 1 };
        }
    }

    internal sealed class TestDspParameterNumber : DspItemNumber<TestDspParameters>
    {
        static TestDspParameterNumber()
        {
            // Phantom takes indices 0 to 63; regulars 6 and 8 below give indices 5 and 7.
            s_validIndices = new Dictionary<TestDspParameters, HashSet<int>> { { TestDspParameters.Phantom, Enumerable.Range(0, 64).ToHashSet() } };
            s_sendMessageCodes = new Dictionary<TestDspParameters, DspMessageCodes> { { TestDspParameters.Phantom, DspMessageCodes.PARAM_UPDATE_BOOL } };
            // The reply code is what lets PARAM_VALUE_BOOL frames find this parameter.
            s_receiveMessageCodes = new Dictionary<TestDspParameters, DspMessageCodes> { { TestDspParameters.Phantom, DspMessageCodes.PARAM_VALUE_BOOL } };
            s_invalidItemNumbers = new HashSet<TestDspParameters>();
        }

        public TestDspParameterNumber(TestDspParameters itemNumber) : base(itemNumber)
        {
        }

        public override ushort ItemNumberShort => (ushort)ItemNumber;

        protected override void CalculateItemIndicesAndUnits(AssignerRegularity regularity, int regular, int instanceNumber, out IReadOnlyList<ushort> indices, out IReadOnlyList<int> unitNumbers)
        {
            DspIndexMapUtils.GetDefaultDspIndices(regularity, regular, instanceNumber, out indices,
                new Dictionary<AssignerRegularity, int>(), new Dictionary<AssignerRegularity, double>(), new Dictionary<AssignerRegularity, int>());
            unitNumbers = new List<int> { 1 };
        }
    }

    internal sealed class TestDspCoefficientManager : DspCoefficientManager<TestDspCoefficientNumber, TestDspCoefficients>
    {
        /// <summary>
        /// The name is the only base argument; the store is set afterwards over the given link.
        /// </summary>
        public TestDspCoefficientManager(DspConnection dspConnection) : base("DspTests")
        {
            m_coefficientStore = new DspCoefficientStore(dspConnection);
        }
    }

    internal sealed class TestDspParameterManager : DspParameterManager<TestDspParameterNumber, TestDspParameters>
    {
        public TestDspParameterManager(DspConnection dspConnection) : base("DspTests")
        {
            m_parameterStore = new DspParameterStore(dspConnection);
        }
    }

    /// <summary>
    /// The processor's end of the link: what the protocol sends is kept as bytes, and bytes the
    /// processor sends go in through the connection's own receive path. It stands in for the tile
    /// link (039), whose transport is the surface's serial driver.
    /// </summary>
    internal sealed class TestDspConnection : DspConnection
    {
        /// <summary>
        /// Each entry is a copy made before the message is disposed, so entries stay readable
        /// afterwards.
        /// </summary>
        public readonly List<byte[]> Sent = new List<byte[]>();

        public TestDspConnection() : base(1, 1)
        {
        }

        public override void SendMessage(DspMessage dspMessage)
        {
            // ToArray copies the data out first, because the message is disposed on the next line.
            Sent.Add(dspMessage.GetData().ToArray());
            dspMessage.Dispose();
        }

        /// <summary>
        /// Connecting makes the link send the two version requests, which appear in Sent.
        /// </summary>
        public void Connect() => SetDspConnected(true);

        public void Disconnect() => SetDspConnected(false);

        public void Receive(byte[] raw) => ReceiveMessage(raw);

        /// <summary>
        /// The processor answers the two version requests the link sends when it connects.
        /// </summary>
        public void ConnectAndAnswerVersions(ushort dspMajorVersion = 1)
        {
            Connect();
            // Protocol version 1.0 is answered first.
            Receive(DspBytes.Message(DspMessageCodes.PROTOCOL_VERSION_INFORMATION, 1, 0));
            // DSP version dspMajorVersion.3; a major of 2 keeps the link from becoming ready, as
            // the second test shows.
            Receive(DspBytes.Message(DspMessageCodes.DSP_VERSION_INFORMATION, dspMajorVersion, 3));
        }
    }

    internal static class DspBytes
    {
        /// <summary>
        /// A message as the processor puts it on the wire: the code, then 16-bit words, little-endian.
        /// </summary>
        public static byte[] Message(DspMessageCodes code, params ushort[] words)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // BinaryWriter writes little-endian, so PARAM_VALUE_REQUEST with 40 and 5 becomes
                // the code word, then 40, 0, 5, 0.
                writer.Write((ushort)code);
                foreach (var word in words)
                {
                    writer.Write(word);
                }
                // Flushes the writer so ToArray sees every word.
                writer.Flush();
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// One processor link with its managers registered in the DspManagerStore as the program's
    /// PRIRORA 12 init registers its own (Prirora12DspInit), made once for the process since the
    /// store and the console levels are process-wide.
    /// </summary>
    internal static class TestDspRig
    {
        /// <summary>
        /// Lazy builds the link once for the process, however many tests ask for it. The steps run
        /// in order: assigner, comms, link, managers, then handshake.
        /// </summary>
        private static readonly Lazy<TestDspConnection> s_connection = new Lazy<TestDspConnection>(() =>
        {
            _ = TestAssigner.Instance;
            DspCommsInitialiser.Initialise();
            var connection = new TestDspConnection();
            // Registered under unit 1, the unit that CalculateItemIndicesAndUnits returns, so
            // lookups by item number find these managers.
            Singleton<DspManagerStore>.Instance.RegisterCoefficientManager(typeof(TestDspCoefficientNumber), 1, new TestDspCoefficientManager(connection));
            Singleton<DspManagerStore>.Instance.RegisterParameterManager(typeof(TestDspParameterNumber), 1, new TestDspParameterManager(connection));
            // Answered last, so both managers are registered before the link is ready.
            connection.ConnectAndAnswerVersions();
            return connection;
        });

        public static TestDspConnection Connection => s_connection.Value;
    }

    public class DspProtocolTests
    {
        [Fact]
        public void ACoefficientSetThroughItsAssignerFunctionIsSentAsTheProtocolsBoolCoefficientMessage()
        {
            // Shares the rig's link, so Sent also holds messages from other tests until it is
            // cleared.
            var link = TestDspRig.Connection;
            var assigner = TestAssigner.Instance;
            // As the program's PRIRORA 12 test functions are built: a switch driving one coefficient.
            new BoolCoefficientGenericFunction("DspTests.PowerRail", AssignerRegularity.PerChan, 3, 0, new[] { "PRC" },
                new TestDspCoefficientNumber(TestDspCoefficients.PowerRail), BoolValueEventArgs.False);
            var key = new EventAssignerControl(new ControlId("DspTests.PowerRailKey", AssignerRegularity.PerChan, 3, 0));
            assigner.AssignById(key, new FunctionId("DspTests.PowerRail", AssignerRegularity.PerChan, 3, 0));
            // Cleared so that the last entry is the one the key press causes.
            link.Sent.Clear();

            key.Send(SwitchValueEventArgs.Press);

            // Regular 3 of a regularity starting at 1 is coefficient index 2.
            var expected = new BoolCoefficientDspMessage((ushort)TestDspCoefficients.PowerRail, 2, true).GetData();
            // Compared with the protocol's own encoding of the same coefficient, number 3, index 2
            // and value true.
            Assert.Equal(expected, link.Sent.Last());
            // After the leading message code word come number 3 and index 2 as little-endian
            // words, then 1 for true.
            Assert.Equal(new byte[] { 7, 0, 3, 0, 2, 0, 1 }, link.Sent.Last());
        }

        [Fact]
        public void ACoefficientSentBeforeTheVersionsAreAgreedIsDropped_AndItsLastValueIsResentOnceTheLinkIsReady()
        {
            // This test uses its own unregistered link, so it starts disconnected, unlike the
            // rig's.
            DspCommsInitialiser.Initialise();
            var link = new TestDspConnection();
            var store = new DspCoefficientStore(link);
            // Number 4 at index 2 is the trim coefficient.
            var trim = (LinearGainDspCoefficient)store.GetCoefficient(typeof(LinearGainDspCoefficient), 4, 2);

            // Sent before the link is connected, so nothing goes out.
            trim.SendCoefficient(0.5);
            link.Connect();
            // Only the two version requests went out; the 0.5 was dropped.
            Assert.Equal(2, link.Sent.Count);
            Assert.Equal(DspBytes.Message(DspMessageCodes.REQUEST_PROTOCOL_VERSION), link.Sent[0]);
            Assert.Equal(DspBytes.Message(DspMessageCodes.REQUEST_DSP_VERSION), link.Sent[1]);

            // A processor running code newer than the link supports is never made ready.
            link.Receive(DspBytes.Message(DspMessageCodes.PROTOCOL_VERSION_INFORMATION, 1, 0));
            link.Receive(DspBytes.Message(DspMessageCodes.DSP_VERSION_INFORMATION, 2, 0));
            // A DSP major of 2 is refused, so this 0.25 is not sent either and the count stays at
            // 2.
            trim.SendCoefficient(0.25);
            Assert.False(link.DspIsConnectedAndReady);
            Assert.Equal(2, link.Sent.Count);

            link.Disconnect();
            link.Sent.Clear();
            // Once both versions are accepted the link is ready, and the last value, 0.25, goes
            // out.
            link.ConnectAndAnswerVersions();

            // 0.25 in Q7.25 is 2^23.
            Assert.True(link.DspIsConnectedAndReady);
            // The words are low then high: 0x0000 and 0x0080 make 0x00800000.
            Assert.Equal(DspBytes.Message(DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN, 4, 2, 0x0000, 0x0080), link.Sent.Last());
        }

        [Fact]
        public void AParameterAsksTheDspForItsValue_AndTheReplySetsTheFunctionWithoutBeingSentBack()
        {
            // Cleared so that Single below sees only the request this lookup sends.
            var link = TestDspRig.Connection;
            link.Sent.Clear();

            // RequestValueFromDsp makes the lookup ask the processor for the value as soon as it
            // is made.
            Assert.True(Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(new TestDspParameterNumber(TestDspParameters.Phantom),
                new FunctionId("DspTests.Phantom", AssignerRegularity.PerChan, 6, 0), BoolValueEventArgs.False, new[] { "48V" },
                GenericFunctionStorageClass.NoStorage, OnConnectionDataFlow.RequestValueFromDsp, out var phantom));
            // Phantom's number 40 at index 5, from regular 6.
            Assert.Equal(DspBytes.Message(DspMessageCodes.PARAM_VALUE_REQUEST, 40, 5), link.Sent.Single());
            var key = new EventAssignerControl(new ControlId("DspTests.PhantomKey", AssignerRegularity.PerChan, 6, 0));
            PrepareEventArgs prepared = null;
            key.PrepareChanged += (sender, e) => prepared = e;
            TestAssigner.Instance.AssignById(key, phantom.GenericAssignerFunction.Id);
            // Before any reply the function's input is marked invalid.
            Assert.Equal(InputValidity.Invalid, prepared.InputValid);

            // PARAM_VALUE_BOOL: number, index, then state, input valid and output valid bytes.
            link.Receive(new byte[] { 5, 0, 40, 0, 5, 0, 1, 1, 1 });

            // The reply sets the value to true and marks the input valid.
            Assert.True(phantom.CurrentBoolValue.BoolValue);
            Assert.Equal(InputValidity.Valid, prepared.InputValid);
            // Still only the request: the value from the processor is not sent back to it.
            Assert.Single(link.Sent);
        }

        [Fact]
        public void AUserChangeAfterAValueFromTheDspIsSentToTheDsp()
        {
            var link = TestDspRig.Connection;
            Assert.True(Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(new TestDspParameterNumber(TestDspParameters.Phantom),
                new FunctionId("DspTests.Phantom", AssignerRegularity.PerChan, 8, 0), BoolValueEventArgs.False, new[] { "48V" },
                GenericFunctionStorageClass.NoStorage, OnConnectionDataFlow.RequestValueFromDsp, out var phantom));
            var key = new EventAssignerControl(new ControlId("DspTests.PhantomKey", AssignerRegularity.PerChan, 8, 0));
            TestAssigner.Instance.AssignById(key, phantom.GenericAssignerFunction.Id);
            // The reply for index 7, from regular 8, sets the value to true before the user acts.
            link.Receive(new byte[] { 5, 0, 40, 0, 7, 0, 1, 1, 1 });
            // Cleared so that Single below sees only the user's change.
            link.Sent.Clear();

            // The press toggles the value received from the processor, true to false.
            key.Send(SwitchValueEventArgs.Press);

            Assert.False(phantom.CurrentBoolValue.BoolValue);
            // Only the low byte of the little-endian code word is checked.
            Assert.Equal((byte)DspMessageCodes.PARAM_UPDATE_BOOL, link.Sent.Single()[0]);
        }

        [Fact]
        public void ARetiredCoefficientNumberCannotBeMade_AndAnIndexOutsideItsTableFindsNoCoefficients()
        {
            // Retired is in the invalid set, so construction throws.
            Assert.Throws<ArgumentException>(() => new TestDspCoefficientNumber(TestDspCoefficients.Retired));

            // OutputTrim at regular 5 maps to index 4, which is not in its table of {2}.
            var found = Singleton<DspManagerStore>.Instance.GetLinearGainDspCoefficients(new TestDspCoefficientNumber(TestDspCoefficients.OutputTrim),
                AssignerRegularity.PerChan, 5, out var coefficients);

            // No coefficient is made for the index, so the lookup returns false and a null list.
            Assert.False(found);
            Assert.Null(coefficients);
        }
    }
}
