/*
 * Turns a 16-bit .bmp file into an LgxImage holding its width, height, raw pixel bytes and a
 * Base64 SHA-256 checksum of those bytes. GetLgxImage resolves and checks the file.
 * GetLgxFromBitmap then validates the header, drops odd-width row padding and orders the rows
 * top-down. The private constructor hashes the final bytes, and since callers only ever get
 * copies, the checksum stays in step with the pixels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.EvratixDisplay
{
    public class LgxImage
    {
        public UInt32 Width { get; }
        public UInt32 Height { get; }

        private readonly Byte[] m_pixelData;
        /// <summary>
        /// ToArray returns a copy, so callers cannot alter the stored pixels behind PixelChecksum.
        /// </summary>
        public Byte[] GetPixelData() { return m_pixelData.ToArray(); }
        public UInt32 PixelDataLength => (UInt32) m_pixelData.Length;

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LgxImage");
        private static readonly SHA256CryptoServiceProvider hashProvider = new SHA256CryptoServiceProvider();

        public string PixelChecksum { get; }


        private LgxImage(UInt32 width, UInt32 height, Byte[] pixelData)
        {
            Width = width;
            Height = height;
            m_pixelData = pixelData;

            // real encryption is unnecessary, just want a unique checksum that is immutable
            PixelChecksum = Convert.ToBase64String(hashProvider.ComputeHash(pixelData));
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Created {this}");
        }

        /// <summary>
        /// Returns null when the file is missing or its extension is anything but lowercase .bmp;
        /// Path.Combine leaves an absolute filename unchanged.
        /// </summary>
        public static LgxImage GetLgxImage(string filename)
        {
            var filePath = Path.Combine(Environment.CurrentDirectory, filename);

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "load image from " + filePath);
            if (!File.Exists(filePath))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Unable to find file '" + filePath + "'");
                return null;
            }

            LgxImage lgxImage = null;

            // parse file
            if (Path.GetExtension(filePath) == ".bmp")
            {
                lgxImage = GetLgxFromBitmap(filePath);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Unknown file extension for '" + filePath + "'");
            }

            // Also reached with null after an unknown extension or a header rejected by
            // GetLgxFromBitmap.
            PriroraAssert.Assert(lgxImage != null, "Failed to load LgxImage " + filePath);

            return lgxImage;
        }

        private static LgxImage GetLgxFromBitmap(string bitmapFilename)
        {
            PriroraAssert.Assert(File.Exists(bitmapFilename));

            Byte[] bitmapData = File.ReadAllBytes(bitmapFilename);

            // The first two bytes must be the BMP file signature.
            if (bitmapData[0] != 0x42 || bitmapData[1] != 0x4d)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Unable to load'" + bitmapFilename + "' because only Windows bitmap header is supported");
                return null;
            }

            // Offset 14 holds the info-header size; any other size is refused, which fixes where
            // the fields read below sit.
            if (bitmapData[14] != 0x7c)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Unable to load'" + bitmapFilename + "'. Unsupported bitmap header");
                return null;
            }

            // Width, height and bit depth come from offsets 18, 22 and 28 of the info header; a
            // negative height marks rows stored top-down.
            int width = BitConverter.ToInt32(bitmapData, 18);
            int height = BitConverter.ToInt32(bitmapData, 22);
            int bitsPerPixel = BitConverter.ToInt16(bitmapData, 28);

            PriroraAssert.Assert(bitsPerPixel == 16, "Only 16 bits per pixel (565 format) is supported at the moment.");

            bool heightIsNegative = height < 0;

            UInt32 debugWidth = (UInt32)width;
            UInt32 debugHeight = (UInt32) Math.Abs(height);

            var imageBitsPerPixel = (bitsPerPixel >> 3);

            var totalBytes = (int)(imageBitsPerPixel*debugWidth);
            // Pixels start at the offset stored at byte 10, and only that one byte is read.
            var pixelData = bitmapData.Skip(bitmapData[10]).ToList();

            // BMP rows are padded to 4 bytes, so at 2 bytes per pixel only an odd width leaves
            // padding, exactly 2 bytes per row. For width 7, paddedWidth is 16 and paddingIndex is
            // 14, so the filter keeps bytes 0-13 of every 16 and drops 14-15.
            if (debugWidth%2 == 1)
            {
                // dodgy bitmaps may have off-by-one padding on the width
                // this causes extra pixels to appear on the QuanoVia,
                // so strip an extra line of padding from the end of each row
                int bytesPerPixel = bitsPerPixel >> 3;
                long paddedWidth = (debugWidth+1)*bytesPerPixel;
                long paddingIndex = debugWidth*bytesPerPixel;

                pixelData = pixelData.Where((data, x) => x%paddedWidth < paddingIndex).ToList();
            }

            // even-odd line order doesn't matter image height is negative
            if (!heightIsNegative)
            {
                var flippedVertically = new List<byte>();

                // odd - even line order flips image, so flip in code
                for (var row = (int) debugHeight; row > 0; --row)
                {
                    var index = (row - 1)*totalBytes;
                    var rowRange = pixelData.GetRange(index, totalBytes);
                    flippedVertically.AddRange(rowRange);
                }

                pixelData = flippedVertically;
            }

            return new LgxImage(debugWidth, debugHeight, pixelData.ToArray());
        }

        public override string ToString()
        {
            return $"LgxImage {Width}x{Height}, checksum {PixelChecksum}. {PixelDataLength} bytes of pixel data";
        }
    }
}
