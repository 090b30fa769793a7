/*
 * Checks that tile serial frames built by the pooled TxMessage and read by RxMessage match the
 * fake tile's canned replies. Every frame traced here is 0xFF, a code, a payload length, the
 * payload and a checksum byte, where the checksum is the low byte of the sum of code, length and
 * payload. The local Receive helper fills a pooled RxMessage from a byte stream, and each test
 * returns its messages to their pool when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.TempestSerialProtocol;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// The tile serial frame as the tiles build and read it. The byte arrays are the canned replies
    /// of the fake tile connection (001 TestFakeTileConnection).
    /// </summary>
    public class TempestSerialProtocolTests
    {
        /// <summary>
        /// Reads one frame the way PriroraDeviceProtocol.Receive does: skip to 0xFF, read the
        /// header, then PayloadLength + 1 bytes.
        /// </summary>
        private static RxMessage Receive(byte[] stream, ref int position)
        {
            // The post-increment leaves position just past the 0xFF, so any bytes before a frame's
            // start are skipped.
            while (stream[position++] != 0xFF)
            {
            }
            RxMessage rx = RxMessage.Allocate();
            Array.Copy(stream, position, rx.HeaderBuffer, 0, rx.HeaderLength);
            position += (int)rx.HeaderLength;
            // PayloadLength comes from the header copied just before, so that copy must come
            // first; the extra byte carries the checksum along with the payload.
            Array.Copy(stream, position, rx.PayloadBuffer, 0, rx.PayloadLength + 1);
            position += (int)rx.PayloadLength + 1;
            return rx;
        }

        /// <summary>
        /// Reads a single frame that starts at index 0.
        /// </summary>
        private static RxMessage Receive(byte[] frame)
        {
            int position = 0;
            return Receive(frame, ref position);
        }

        /// <summary>
        /// A pooled buffer can be longer than the frame, so only the first Length bytes are taken.
        /// </summary>
        private static byte[] Frame(TxMessage tx) => tx.Buffer.Take(tx.Length).ToArray();

        [Fact]
        public void AckRequest_IsTheFrameTheFakeTileEchoes()
        {
            // As EvratixTile.SendCommandIdAcknowledgement builds it for the hardware config command.
            TxMessage tx = TxMessage.Allocate(99);
            tx.AddUShort(43);
            tx.End();
            byte[] buffer = Frame(tx);
            TxMessage.Return(tx);

            // The ushort 43 goes low byte first (43, 0), and the checksum is 99 + 2 + 43 + 0 =
            // 144.
            Assert.Equal(new byte[] { 0xFF, 99, 2, 43, 0, 144 }, buffer);
            // The fake answers code 99 with { 0xff, 99, 2, buffer[3], 0, 99 + 2 + buffer[3] }.
            Assert.Equal(new byte[] { 0xff, 99, 2, buffer[3], 0, (byte)(99 + 2 + buffer[3]) }, buffer);

            RxMessage rx = Receive(buffer);
            Assert.True(rx.CheckCrc());
            Assert.Equal(99, rx.Code);
            Assert.Equal(43, rx.GetUShort());
            RxMessage.Return(rx);
        }

        [Fact]
        public void SoftwareVersionReply_GivesCodeAndPayload()
        {
            // The 9 payload bytes are a uint, a byte and a uint; the checksum is 75 + 9 + 141 +
            // 101 + 1 + 142 + 101 = 570, whose low byte is 0x3A.
            RxMessage rx = Receive(new byte[] { 0xff, 0x4b, 0x09, 0x8D, 0x65, 0x00, 0x00, 0x01, 0x8E, 0x65, 0x00, 0x00, 0x3A });

            Assert.True(rx.CheckCrc());
            Assert.Equal(75, rx.Code);
            Assert.Equal(9u, rx.PayloadLength);
            // Read as EvratixTile.GetSoftwareVersion reads it: main version, then index + version.
            Assert.Equal(0x658Du, rx.GetUInt());
            Assert.Equal(1, rx.GetByte());
            Assert.Equal(0x658Eu, rx.GetUInt());
            RxMessage.Return(rx);
        }

        [Fact]
        public void FrameWithBadChecksum_IsRefused()
        {
            byte[] hardwareVersionReply = { 0xff, 0x4e, 0x02, 0x01, 0x00, 0x51 };
            RxMessage rx = Receive(hardwareVersionReply);
            Assert.True(rx.CheckCrc());
            RxMessage.Return(rx);

            byte[] badChecksum = (byte[])hardwareVersionReply.Clone();
            // 0x52 no longer equals 0x4E + 2 + 1 + 0 = 0x51.
            badChecksum[5] = 0x52;
            rx = Receive(badChecksum);
            Assert.False(rx.CheckCrc());
            RxMessage.Return(rx);

            byte[] badPayload = (byte[])hardwareVersionReply.Clone();
            // The payload now sums to 0x52 while the checksum byte stays 0x51.
            badPayload[4] = 0x01;
            rx = Receive(badPayload);
            Assert.False(rx.CheckCrc());
            RxMessage.Return(rx);
        }

        [Fact]
        public void TileIdReply_IsReadLowByteFirst()
        {
            // The fake's GetTileIdReturnMessage for the NucleusX type id 0xFC1F.
            byte[] id = BitConverter.GetBytes((ushort)0xFC1F);
            // The (byte) cast keeps only the low byte of the sum, as the tile's checksum does.
            RxMessage rx = Receive(new byte[] { 0xff, 2, 2, id[0], id[1], (byte)(4 + id[0] + id[1]) });

            Assert.True(rx.CheckCrc());
            Assert.Equal(0xFC1F, rx.GetUShort());
            RxMessage.Return(rx);
        }

        [Fact]
        public void BackToBackFrames_AreReadOneByOne()
        {
            // The fake's reply to code 43: one 3-byte code 34 frame per regular.
            byte[] stream =
            {
                255, 34, 3, 2, 0, 1, 40,
                255, 34, 3, 4, 0, 1, 42,
                255, 34, 3, 21, 0, 1, 59,
                255, 34, 3, 62, 0, 1, 100,
                255, 34, 3, 100, 0, 1, 138,
                255, 34, 3, 102, 0, 1, 140,
            };
            var switches = new List<int>();
            int position = 0;
            // Each Receive moves position past its frame's checksum, so whole frames end the loop
            // exactly at stream.Length. Each frame is 7 bytes, for example 34 + 3 + 2 + 0 + 1 =
            // 40.
            while (position < stream.Length)
            {
                RxMessage rx = Receive(stream, ref position);
                Assert.True(rx.CheckCrc());
                Assert.Equal(34, rx.Code);
                switches.Add(rx.GetUShort());
                Assert.Equal(1, rx.GetByte());
                RxMessage.Return(rx);
            }

            Assert.Equal(new[] { 2, 4, 21, 62, 100, 102 }, switches);
        }

        [Fact]
        public void FirmwareBlock_CarriesOffsetCountAndData_AndPayloadStopsAt255()
        {
            byte[] firmware = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            // As EvratixTile.TransmitFirmwareDataToDevice builds a block.
            TxMessage tx = TxMessage.Allocate(11);
            tx.AddInt(256);
            tx.AddInt(3);
            tx.AddBuffer(firmware, 256, (byte)3);
            tx.End();

            // The ints 256 and 3 go low byte first, then firmware[256..258], which the byte cast
            // makes 0, 1, 2; so the payload length is 4 + 4 + 3 = 11.
            Assert.Equal(new byte[] { 0xFF, 11, 11, 0, 1, 0, 0, 3, 0, 0, 0, 0, 1, 2 }, Frame(tx).Take(14).ToArray());
            RxMessage rx = Receive(Frame(tx));
            Assert.True(rx.CheckCrc());
            TxMessage.Return(tx);
            RxMessage.Return(rx);

            tx = TxMessage.Allocate(28);
            // 255 bytes fill the largest payload the one-byte length field can hold, so one more
            // byte throws.
            tx.AddBuffer(firmware, 0, 255);
            Assert.Throws<InvalidOperationException>(() => tx.AddByte(0));
            TxMessage.Return(tx);
        }

        [Fact]
        public void ReturnedMessages_ComeBackEmpty()
        {
            TxMessage tx = TxMessage.Allocate(30);
            tx.AddByte(1);
            tx.AddUShort(1000);
            tx.End();
            TxMessage.Return(tx);

            // The same code path after a Return must give an empty message, shown by an empty
            // frame whose checksum is just the code, 5.
            tx = TxMessage.Allocate(5);
            tx.End();
            // The fake's heartbeat reply is this same empty frame.
            Assert.Equal(new byte[] { 0xff, 0x05, 0x00, 0x05 }, Frame(tx));
            TxMessage.Return(tx);

            RxMessage rx = Receive(new byte[] { 0xff, 0x4e, 0x02, 0x01, 0x00, 0x51 });
            // The value is read and not checked; the second message below reading 7 shows the read
            // position starts again at the payload's start after a Return.
            rx.GetUShort();
            RxMessage.Return(rx);
            rx = Receive(new byte[] { 0xff, 0x4e, 0x02, 0x07, 0x00, 0x57 });
            Assert.Equal(7, rx.GetUShort());
            RxMessage.Return(rx);
        }
    }
}
