/*
 * Tests LgxProperty behaviour: which SetValue calls raise the static ChangeNotified event (network
 * transmission) and which raise PropertyChanged (a real value change), that a value read by
 * DeserializeThis goes to RequestSetDelegate while the stored value stays put, and that array
 * properties survive SerializeThis and DeserializeThis. The Notifications helper counts both
 * events for a single property. Because ChangeNotified is static, each test keeps its checks
 * inside a using block so the handler is removed once the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.DrameTia;
using PRIRORA.LgxProperties;
using Xunit;

namespace ControlRoomCore.Tests
{
    public class LgxPropertyTests
    {
        /// <summary>
        /// Counts PropertyChanged and the ChangeNotified raised for this property alone.
        /// </summary>
        private sealed class Notifications : IDisposable
        {
            /// <summary>
            /// Kept so the handler on the static ChangeNotified, which fires for every property,
            /// can tell this property's events apart from the rest.
            /// </summary>
            private readonly BaseLgxProperty m_property;

            public Notifications(BaseLgxProperty property)
            {
                m_property = property;
                m_property.PropertyChanged += (sender, e) => Changed++;
                // Static event shared by all properties; without the matching unsubscribe in
                // Dispose the handler would stay attached after the test and keep counting.
                BaseLgxProperty.ChangeNotified += OnChangeNotified;
            }

            public int Changed { get; private set; }
            public int Transmitted { get; private set; }

            private void OnChangeNotified(object sender, EventArgs e)
            {
                // A reference comparison, so events raised by other properties in the process are
                // ignored.
                if (sender == m_property)
                {
                    Transmitted++;
                }
            }

            public void Dispose()
            {
                BaseLgxProperty.ChangeNotified -= OnChangeNotified;
            }
        }

        [Fact]
        public void SettingAnEqualValueTransmitsOnlyWhenAskedToAlways()
        {
            var property = new LgxProperty<string>("a");
            using (var notifications = new Notifications(property))
            {
                // Same value and no flag: no transmission is expected.
                property.SetValue("a");
                Assert.Equal(0, notifications.Transmitted);

                // The true flag forces a transmission even though the value is equal, and the
                // asserts show it raises no PropertyChanged.
                property.SetValue("a", true);
                Assert.Equal(1, notifications.Transmitted);
                Assert.Equal(0, notifications.Changed);

                ((BaseLgxProperty)property).SetValue("b", TransmitOverNetwork.Always);
                Assert.Equal(2, notifications.Transmitted);
                Assert.Equal(1, notifications.Changed);
                Assert.Equal("b", property.GetValue());
            }
        }

        [Fact]
        public void RemoteRequestGoesToTheDelegateAndLeavesTheValue()
        {
            var sent = new LgxProperty<ConnectionCloseReason>(ConnectionCloseReason.ClientSaysConnectionLost);
            var property = new LgxProperty<ConnectionCloseReason>(ConnectionCloseReason.Unknown);
            var requests = new List<ConnectionCloseReason>();

            // With no delegate attached, deserialising must still complete; the list stays empty
            // because nothing feeds it yet.
            property.DeserializeThis(new MemoryStream(sent.SerializeThis()));
            Assert.Empty(requests);

            // Method group added with +=, so each received value is appended to the list.
            property.RequestSetDelegate += requests.Add;
            property.DeserializeThis(new MemoryStream(sent.SerializeThis()));

            Assert.Equal(new[] { ConnectionCloseReason.ClientSaysConnectionLost }, requests);
            // The received value is only a request: the property keeps Unknown until its owner
            // calls SetValue.
            Assert.Equal(ConnectionCloseReason.Unknown, property.GetValue());
        }

        [Fact]
        public void ArraysRoundTripAndReplaceTheirEntries()
        {
            var sent = new LgxPropertyIntArray();
            // A small, a negative and a large entry are sent.
            sent.SetValue(new List<int> { 3, -1, 200000 });
            var property = new LgxPropertyIntArray();
            // Four entries on the receiver, against three arriving, so the check shows the array
            // is replaced rather than merged.
            property.SetValue(new[] { 9, 9, 9, 9 });
            int[] requested = null;
            property.RequestSetDelegate = values => requested = values;

            property.DeserializeThis(new MemoryStream(sent.SerializeThis()));

            // The delegate gets exactly the three sent entries, with no leftover fourth 9.
            Assert.Equal(new[] { 3, -1, 200000 }, requested);
            property.SetValue(requested);
            Assert.Equal(new[] { 3, -1, 200000 }, property.GetValue());
            // Null leaves an empty array, not null.
            property.SetValue(null);
            Assert.Empty(property.GetValue());
        }

        [Fact]
        public void ArraySetWithEqualEntriesTransmitsOnlyWhenAskedTo()
        {
            var property = new LgxPropertyStringArray();
            property.SetValue(new[] { "x", "y" });
            using (var notifications = new Notifications(property))
            {
                // Equal entries and no flag: no transmission.
                property.SetValue(new[] { "x", "y" });
                Assert.Equal(0, notifications.Transmitted);

                // extendArray: true makes an equal array transmit anyway, and it raises no
                // PropertyChanged, as the later count of 1 shows.
                property.SetValue(new[] { "x", "y" }, extendArray: true);
                Assert.Equal(1, notifications.Transmitted);

                // One entry fewer is a real change: a second transmission and the only
                // PropertyChanged.
                property.SetValue(new[] { "x" });
                Assert.Equal(2, notifications.Transmitted);
                Assert.Equal(1, notifications.Changed);
                Assert.Equal("x", property.GetDiagValueString());
            }
        }

        [Fact]
        public void EnumArrayRoundTrips()
        {
            var sent = new LgxPropertyEnumArray<EClientDisconnectReason>();
            sent.SetValue(new[] { EClientDisconnectReason.ECDR_ConnectionLost, EClientDisconnectReason.ECDR_Unknown });
            var property = new LgxPropertyEnumArray<EClientDisconnectReason>();
            EClientDisconnectReason[] requested = null;
            property.RequestSetDelegate += values => requested = values;

            property.DeserializeThis(new MemoryStream(sent.SerializeThis()));

            // Compares element by element, so order and count must both survive the round trip.
            Assert.Equal(sent.GetValue(), requested);
        }
    }
}
