/*
 * Keeps registered LgxImages by key, gives each a fixed place in device memory, uploads their
 * pixels in 128-byte blocks and later draws them by pointing the display at that place. Offsets
 * are counted in 16-bit words and packed in registration order, each image starting where the
 * pixels of all earlier ones end, and nothing is ever removed. Images must be registered and then
 * sent with TransmitRegisteredImages before a draw can show them, since a draw message carries
 * only the offset and rectangle, not the pixels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DeviceManagement;
using Options;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.EvratixDisplay
{
    public class LgxImageManager
    {
        private readonly PriroraDevice m_device;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EvratixImageManager", SourceLevels.Verbose);

        /// <summary>
        /// Offset is fixed when the image is registered and is in 16-bit words, not bytes.
        /// </summary>
        private struct LgxStoredImage
        {
            public string DebugName;
            public LgxImage Image;
            public UInt32 Offset;
        }

        private readonly Dictionary<string, LgxStoredImage> m_ImageStore = new Dictionary<string, LgxStoredImage>();

        private readonly UInt32 m_totalMemory;

        public LgxImageManager(PriroraDevice device, UInt32 availableMemory)
        {
            m_device = device;
            m_totalMemory = availableMemory;

            s_trace.TraceEvent(TraceEventType.Information, 0, $"LgxBitmapManager initialised to manage {availableMemory} bytes");
        }

        public UInt32 GetLgxImageWidth(string imageId)
        {
            // The Dictionary indexer throws for a key that was never registered, unlike
            // DrawLgxImage, which ignores it.
            return m_ImageStore[imageId].Image.Width;
        }

        private UInt32 GetNextOffset()
        {
            // Sums the byte lengths of every stored image; with two 2560-byte images already
            // stored the sum is 5120, so the new image starts at word 2560.
            UInt32 offset = 0;

            foreach (LgxStoredImage storedImage in m_ImageStore.Values)
            {
                offset += storedImage.Image.PixelDataLength;
            }

            // divide offset by 2 because the pixel data is in 16 bit colour
            UInt32 halfWidthOffset = offset / 2;

            PriroraAssert.Assert(halfWidthOffset < m_totalMemory, "Offset was outside of total memory storage");
            return halfWidthOffset;
        }

        public void RegisterLgxImage(LgxImage image, string key)
        {
            // guard against really obvious stupidity
            PriroraAssert.Assert(image != null, "Image for " + key + " was null");

            // A repeated key keeps the first image and its offset; the new image is not stored.
            if (m_ImageStore.ContainsKey(key))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "BitmapManager already registered image with " + key + " key");
                return;
            }

            LgxStoredImage storedImage = new LgxStoredImage()
            {
                Image = image,
                Offset = GetNextOffset(),
                DebugName = key
            };

            m_ImageStore[key] = storedImage;            
        }

        public void TransmitRegisteredImages()
        {
            // Every call sends all registered images again, not only new ones.
            foreach(LgxStoredImage storedImage in m_ImageStore.Values)
            {
                TransferLgxImageToDevice(storedImage);
            }
        }

        private const int BlockSize = 128;

        private void TransferLgxImageToDevice(LgxStoredImage lgxStoredImage)
        {
            var rawimage = lgxStoredImage.Image.GetPixelData();
            UInt32 offset = lgxStoredImage.Offset;

            var remainingLength = rawimage.Length;
            UInt32 imagePointer = 0;
            int blocksSent = 0;
            // Ceiling division: 300 bytes gives (300 + 127) / 128 = 3 blocks, of 128, 128 and 44
            // bytes.
            int blocksToSend = (rawimage.Length + BlockSize - 1) / BlockSize;

            s_trace.TraceEvent(TraceEventType.Information, 0, $"rawimage data is {rawimage.Length} bytes big, will take {blocksToSend} blocks");
            while (remainingLength > 0)
            {
                int length = remainingLength >= BlockSize ? BlockSize : remainingLength;

                // divide baseAddress by 2 because the pixel data is in 16 bit colour
                UInt32 baseAddress = offset + imagePointer / 2;

                TxMessage message = TxMessage.Allocate(MessageCodes.USB_SEND_16BIT_RGB_BMP_BLOCK);
                message.AddUInt(baseAddress);

                // The loop moves imagePointer and remainingLength together, which ends the while
                // loop once every byte has been added.
                for(int i = 0; i < length; ++i, ++imagePointer, --remainingLength)
                {
                    message.AddByte(rawimage[imagePointer]);
                }

                message.End();

                // messages are transferred in blocks which the display then transfers directly to DDRAM
                // for efficiency the messages are sent in one bulk transfer
                // - need async flag true so that the block stream messages are sent in a single bulk transfer
                // - need unique message key to force all blocks to transferred (this will help in the
                //     situation where we send the exact same block as the last one and the device loses some data with the display not responding)
                m_device.QueueForSend(string.Format("imageblock{0}{1}", baseAddress, lgxStoredImage.Image.PixelChecksum), message, async: true);

                ++blocksSent;
            }
        }

        public void DrawLgxImage(Byte x, Byte y, Byte screenIndex, string imageId)
        {
            LgxStoredImage currentlyStoredBitmap;
            // An unregistered imageId draws nothing and reports nothing.
            if (m_ImageStore.TryGetValue(imageId, out currentlyStoredBitmap))
            {
                DrawBitmaptoDisplay(x, y, screenIndex, currentlyStoredBitmap);
            }
        }

        private void DrawBitmaptoDisplay(Byte x, Byte y, Byte screenIndex, LgxStoredImage lgxStoredImage)
        {
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);

            message.AddByte((Byte) NcGraphicsMessages.DRAW_BITMAP_16BIT_SD);
            message.AddByte(screenIndex);
            message.AddByte(x);
            // The rectangle corners are inclusive: x 10 with width 20 gives x2 29, and the sums
            // are cut to a byte.
            message.AddByte((Byte)(x + lgxStoredImage.Image.Width - 1));
            message.AddByte(y);
            message.AddByte((Byte)(y + lgxStoredImage.Image.Height - 1));
            message.AddUInt(lgxStoredImage.Offset);
            message.End();

            m_device.QueueForSend(String.Format("LgxBitmap{0}{1}{2}", x, y, screenIndex), message);
        }

        public void DebugImageCache()
        {
            // Draws four full frames, one per screen index 0 to 3, each 128 by 160 pixels (x 0 to
            // 127, y 0 to 159). The offset stride 160 * 128 = 20480 words is exactly one such
            // frame, so screen i shows the words from 20480 * i onward.
            for (Byte i = 0; i < 4; ++i)
            {
                TxMessage message = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);

                message.AddByte((Byte)NcGraphicsMessages.DRAW_BITMAP_16BIT_SD);
                message.AddByte(i);
                message.AddByte(0x00);
                message.AddByte(0x7f);
                message.AddByte(0x00);
                message.AddByte(0x9f);
                message.AddUInt((uint)(i * (160 * 128)));
                message.End();

                m_device.QueueForSend(string.Format("DebugScreen{0}", i), message, async: true);
            }
        }

    }
}
