/*
 * Checks tile screen drawing from start to finish. Each tile test opens a tile over a
 * FakeTileDevice inside the test manager's scope, drives a screen or an image manager, and then
 * waits for the frames the fake device has kept. A bitmap file built by hand feeds the image path.
 * The bar value check calls its helper directly, with no tile. The tile is disposed in finally so
 * that its threads stop even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.EvratixDisplay;
using PRIRORA.ValdaRio;
using Xunit;

namespace ControlRoomCore.Tests
{
    /// <summary>
    /// 007's tile screens drawing through a tile over the fake tile device: the draw commands go out
    /// as graphics frames, images are sent into the screen memory block by block and then drawn
    /// from there.
    /// </summary>
    public class DisplayTests
    {
        /// <summary>
        /// Upper bound for every wait here, so a frame that never comes fails its assertion instead
        /// of hanging the run.
        /// </summary>
        private const int TimeoutMs = 5000;

        /// <summary>
        /// A Windows bitmap as the tile images are kept: BITMAPV5HEADER, 16 bits per pixel, rows
        /// top down. Pixel i holds the value i.
        /// </summary>
        private static byte[] Bitmap(int width, int height)
        {
            // The 14-byte file header is followed by the 124-byte info header, so pixel data
            // starts right after both, at byte 138.
            const int pixelOffset = 14 + 124;
            var pixels = new List<byte>();
            for (int i = 0; i < width * height; i++)
            {
                // Each pixel takes two little-endian bytes; a 10 by 10 image gives 100 pixels and
                // 200 bytes, the length the image test expects.
                pixels.AddRange(BitConverter.GetBytes((ushort)i));
            }
            var file = new List<byte> { (byte)'B', (byte)'M' };
            file.AddRange(BitConverter.GetBytes(pixelOffset + pixels.Count));
            // The four reserved bytes of the file header stay zero.
            file.AddRange(new byte[4]);
            file.AddRange(BitConverter.GetBytes(pixelOffset));
            var header = new byte[124];
            BitConverter.GetBytes(124).CopyTo(header, 0);
            BitConverter.GetBytes(width).CopyTo(header, 4);
            // A negative height marks the rows as stored top down.
            BitConverter.GetBytes(-height).CopyTo(header, 8);
            // One plane and 16 bits per pixel; every other header byte stays zero.
            BitConverter.GetBytes((short)1).CopyTo(header, 12);
            BitConverter.GetBytes((short)16).CopyTo(header, 14);
            file.AddRange(header);
            file.AddRange(pixels);
            return file.ToArray();
        }

        [Fact]
        public void ABoxDrawnOnAScreenIsSentAsTheGraphicsFrameWithInclusiveCorners()
        {
            using (DeviceTestManager.Use(out var manager))
            {
                var device = new FakeTileDevice("DisplayTests.Box", 64543);
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(device, manager, t => { });
                try
                {
                    var screen = new QuanoVia(tile, 3, new LgxImageManager(tile, 81920u), 128, 160);
                    // With x 10 and width 5, the last column is 10 + 5 - 1 = 14; with y 20 and
                    // height 3, the last row is 22. The colour 0xF800 goes low byte first as 0x00,
                    // 0xF8, after the screen number 3 that the screen was made with.
                    screen.DrawBox(10, 20, 5, 3, (ushort)0xF800, "box");

                    byte[] expected = FakeTileDevice.Frame(MessageCodes.USB_RGB_DISPLAY_GRAPHICS,
                        NcGraphicsMessages.DRAW_BOX_SD, 3, 10, 14, 20, 22, 0x00, 0xF8);
                    Assert.True(device.WaitForSentFrame(frame => frame.SequenceEqual(expected), TimeoutMs));
                }
                finally
                {
                    tile.Dispose();
                }
            }
        }

        [Fact]
        public void ARegisteredImageIsSentIntoScreenMemoryInBlocks_AndDrawnFromItsOffset()
        {
            // A unique temp name keeps parallel runs from sharing the file, and finally deletes
            // it.
            string file = Path.Combine(Path.GetTempPath(), $"DisplayTests.{Guid.NewGuid():N}.bmp");
            File.WriteAllBytes(file, Bitmap(10, 10));
            using (DeviceTestManager.Use(out var manager))
            {
                var device = new FakeTileDevice("DisplayTests.Image", 64543);
                DeviceTestTile tile = DeviceTestSteps.OpenAndCreate(device, manager, t => { });
                try
                {
                    LgxImage image = LgxImage.GetLgxImage(file);
                    // 10 by 10 pixels at 2 bytes each.
                    Assert.Equal(200u, image.PixelDataLength);
                    var images = new LgxImageManager(tile, 81920u);
                    images.RegisterLgxImage(image, "logo");
                    images.TransmitRegisteredImages();

                    // 200 bytes go as a 128 byte block at word 0 and a 72 byte block at word 64,
                    // each headed by its word address.
                    Assert.True(SpinWait(() => device.SentFrames.Count(frame => frame[1] == MessageCodes.USB_SEND_16BIT_RGB_BMP_BLOCK) == 2));
                    byte[][] blocks = device.SentFrames.Where(frame => frame[1] == MessageCodes.USB_SEND_16BIT_RGB_BMP_BLOCK).ToArray();
                    Assert.Equal(new uint[] { 0, 64 }, blocks.Select(block => BitConverter.ToUInt32(block, 3)));
                    // A block frame is the start byte, the code and the length, then the uint32
                    // word address at byte 3 and the pixels from byte 7. The length byte counts
                    // the address too, so a block's pixels are block[2] - 4 bytes, here 128 and
                    // 72.
                    byte[] sentPixels = blocks.SelectMany(block => block.Skip(7).Take(block[2] - 4)).ToArray();
                    Assert.Equal(image.GetPixelData(), sentPixels);

                    // The image is 10 by 10, so drawn at 2, 3 its inclusive corners are 2..11 and
                    // 3..12. The 1 goes out ahead of the corners, and the four trailing zero bytes
                    // are the image's offset, word 0, since it is the only image sent.
                    images.DrawLgxImage(2, 3, 1, "logo");
                    byte[] expected = FakeTileDevice.Frame(MessageCodes.USB_RGB_DISPLAY_GRAPHICS,
                        NcGraphicsMessages.DRAW_BITMAP_16BIT_SD, 1, 2, 11, 3, 12, 0, 0, 0, 0);
                    Assert.True(device.WaitForSentFrame(frame => frame.SequenceEqual(expected), TimeoutMs));
                }
                finally
                {
                    tile.Dispose();
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void ACentreFixedSpreadBarSpreadsByTheDistanceFromTheMidpoint()
        {
            // The helper needs no tile or manager scope, so it is called directly; a value of 0.25
            // is expected to give a bar value of 50.
            Assert.Equal(50, PRIRORA.LogitonixDisplay.NcUf8GraphicsLowZoneModeHelpers.GetUf8GraphicsBarValue(
                PRIRORA.NetworkTypes.BarValueDisplayMode.CentreFixedSpread, 0.25));
        }

        /// <summary>
        /// Polls until the condition holds or TimeoutMs passes, and returns false on timeout so the
        /// caller's Assert.True fails. The type is fully qualified because this method's name hides
        /// it.
        /// </summary>
        private static bool SpinWait(Func<bool> condition) => System.Threading.SpinWait.SpinUntil(condition, TimeoutMs);
    }
}
