/*
 * Drives one display, identified by its index, on a shared PriroraDevice. Each drawing call builds
 * a USB_RGB_DISPLAY_GRAPHICS message carrying that index and queues it under a key. Bitmap, digit
 * and meter drawing go through a shared LgxImageManager that must already hold the images. Keys
 * built from the tick count differ on every call, while keys built from a position, an object id
 * or a caller string repeat for repeated calls.
 */
using System;
using System.Diagnostics;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;

namespace PRIRORA.EvratixDisplay
{
    public class QuanoVia
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("QuanoVia");

        public const int RefreshRate = 25;    // Hz
        /// <summary>
        /// 1000 / 25 gives a 40 ms period.
        /// </summary>
        public const int RefeshPeriod = 1000 / RefreshRate; // ms

        private readonly PriroraDevice m_priroraDevice;
        private readonly Byte m_DisplayIndex;
        private readonly LgxImageManager m_bitmapManager;

        public Byte Width { get; }
        public Byte Height { get; }

        public QuanoVia(PriroraDevice priroraDevice, Byte displayIndex, LgxImageManager bitmapManager, Byte width, Byte height)
        {
            // Construction requires the platform option for these displays to be set.
            PriroraAssert.Assert(Options.Options.SupportsQuanoVia, "Platform doesn't support Lgx displays");

            Width = width;
            Height = height;

            m_priroraDevice = priroraDevice;
            m_DisplayIndex = displayIndex;
            m_bitmapManager = bitmapManager;
        }

        public void DrawBitmap(Byte x, Byte y, string imageId)
        {
            m_bitmapManager.DrawLgxImage(x, y, m_DisplayIndex, imageId);
        }

        public void SetGraphicObject(Byte objectId, Boolean enabled)
        {
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);
            message.AddByte((Byte)NcGraphicsMessages.SET_GRAPHIC_OBJECT_PARAMETERS);
            message.AddByte(objectId);
            message.AddByte(enabled ? (Byte)1 : (Byte)0);
            message.End();

            // Keyed by object id, so repeated calls for one object share a key.
            m_priroraDevice.QueueForSend(String.Format("GraphicsObject{0}", objectId), message);
        }

        public void DrawNumber(Byte x, Byte y, int number)
        {
            // D2 pads to at least two digits: 5 becomes "05", 123 stays "123" and -3 becomes
            // "-03"; each character, including a minus sign, is then looked up as an image key.
            String numberStr = $"{number:D2}";

            var newX = x;
            foreach (char c in numberStr)
            {
                String filename = $"{c}";

                m_bitmapManager.DrawLgxImage(newX, y, m_DisplayIndex, filename);
                // x advances by the drawn image's width, cut to a byte; GetLgxImageWidth throws
                // for a character with no registered image, after DrawLgxImage has already skipped
                // it silently.
                newX += (Byte)m_bitmapManager.GetLgxImageWidth(filename);
            }
        }

        public void DrawMeter(Byte x, Byte y, int number)
        {
            // Meter images are keyed by zero-padded number, so 7 draws "meter07".
            String filename = $"meter{number:D2}";
            m_bitmapManager.DrawLgxImage(x, y, m_DisplayIndex, filename);
        }


        public void DrawBox(Byte x, Byte y, Byte width, Byte height, LedColourType colour, String msgKey)
        {
            ushort lgxColour = colour.ToRgb565();
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Converted colour {colour} to {lgxColour}");

            // The display index is appended to the caller's key here, while the ushort overload
            // uses msgKey unchanged.
            DrawBox(x, y, width, height, lgxColour, $"{msgKey}{m_DisplayIndex}");
        }

        public void DrawBox(Byte x, Byte y, Byte width, Byte height, ushort lgxColour, String msgKey)
        {
            TxMessage message = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);
            message.AddByte((Byte)NcGraphicsMessages.DRAW_BOX_SD);
            message.AddByte(m_DisplayIndex);
            message.AddByte(x); // x1
            // Corners are inclusive: x 0 with width 128 gives x2 127.
            message.AddByte((Byte)(x + width - 1)); // x2
            message.AddByte(y); // y1
            message.AddByte((Byte)(y + height - 1)); // y2

            message.AddUShort(lgxColour);
            message.End();

            m_priroraDevice.QueueForSend(msgKey, message);
        }

        public void SetColour(LedColourType colour)
        {
            ushort lgxColour = colour.ToRgb565();
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Converted colour {colour} to {lgxColour}");

            SetColour(lgxColour);
        }

        public void SetColour(ushort colour)
        {
            // The tick count gives each call its own key, even when the same colour is set again.
            String messageKey = string.Format("SetColour{0}{1}{2}", m_DisplayIndex, colour, EnvironmentEx.TickCount64);

            TxMessage message = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);
            message.AddByte((Byte)NcGraphicsMessages.SET_COLOUR_16BIT_DEPTH);
            message.AddByte(m_DisplayIndex);
            message.AddUShort(colour);
            message.End();

            m_priroraDevice.QueueForSend(messageKey, message);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Setting colour to {colour}");
        }

        public void DrawTextToDisplay(Byte x, Byte y, String text, NcGraphicsFont font)
        {
            String messageKey = String.Format("DrawText{0}{1}", m_DisplayIndex, EnvironmentEx.TickCount64);

            TxMessage message = TxMessage.Allocate(MessageCodes.USB_RGB_DISPLAY_GRAPHICS);
            message.AddByte((Byte)NcGraphicsMessages.DRAW_TEXT_SD);
            message.AddByte(m_DisplayIndex);
            message.AddByte((Byte)font);
            message.AddByte(x);
            message.AddByte(y);
            // The text length travels as one byte ahead of the characters, and each char
            // contributes only its low 8 bits.
            message.AddByte((Byte)text.Length);
            foreach (char c in text)
            {
                message.AddByte((Byte)c);
            }

            message.End();
            m_priroraDevice.QueueForSend(messageKey, message);
        }
    }

}
