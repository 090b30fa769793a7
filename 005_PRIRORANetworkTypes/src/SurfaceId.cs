/*
 * Packs a surface's connectivity mode and connection index into one value, one byte each, and
 * converts to and from a short with the mode in the high byte.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.NetworkTypes
{
    public struct SurfaceId
    {
        public static readonly SurfaceId DefaultInternalId = new SurfaceId(ConnectivityMode.Internal, 1);
        public static readonly short DefaultInternalIntId = (short)DefaultInternalId;
        
        private readonly byte m_connectivityMode;
        private readonly byte m_connectionIndex;
        
        /// <summary>
        /// Both values are cast to byte, so index 300 becomes 44.
        /// </summary>
        public SurfaceId(ConnectivityMode connectivityMode, int connectionIndex)
        {
            m_connectivityMode = (byte) connectivityMode;
            m_connectionIndex = (byte) connectionIndex;
        }

        public SurfaceId(string connectivityModeString, int connectionIndex)
        {
            // A mode string that does not parse falls back to the default internal surface with
            // index 1, ignoring connectionIndex.
            if (Enum.TryParse(connectivityModeString, out ConnectivityMode connectivityMode))
            {
                m_connectivityMode = (byte) connectivityMode;
                m_connectionIndex = (byte) connectionIndex;
            }
            else {
                m_connectivityMode = (byte)DefaultInternalId.ConnectivityMode;
                m_connectionIndex = (byte)DefaultInternalId.ConnectionIndex;   
            }
        }


        /// <summary>
        /// Throws when the high byte is not a defined mode; 0x0203 gives mode 2 and index 3.
        /// </summary>
        public SurfaceId(short idAsInt)
        {
            if (!Enum.IsDefined(typeof(ConnectivityMode), (idAsInt >> 8) & 0xff))
            {
                throw new ArgumentException("Not a valid ID; mode is out-of range.", "idAsInt");
            }

            m_connectivityMode = (byte)((idAsInt >> 8) & 0xff); // 1st byte  (0xff = 8 bits)
            m_connectionIndex = (byte)(idAsInt & 0xff); // 2nd byte  
        }

        public ConnectivityMode ConnectivityMode { get { return (ConnectivityMode) m_connectivityMode; } }

        public short ConnectionIndex { get { return m_connectionIndex; } }

        public static explicit operator SurfaceId(short idAsInt)
        {
            return new SurfaceId(idAsInt);
        }

        public static implicit operator short(SurfaceId surfaceId)
        {
            // Mode 1 with index 5 packs to 0x0105, which is 261; a mode of 0x80 or more gives a
            // negative short.
            return unchecked((short) (((surfaceId.m_connectivityMode << 8) | surfaceId.m_connectionIndex) & 0xffff));
        }

        /// <summary>
        /// Checks the mode the same way the constructor does, but returns false instead of throwing
        /// and leaves surfaceId at its default value.
        /// </summary>
        public static bool TryParse(short idAsInt, out SurfaceId surfaceId)
        {
            if (Enum.IsDefined(typeof(ConnectivityMode), (idAsInt >> 8) & 0xff))
            {
                surfaceId = new SurfaceId(idAsInt);
                return true;
            }

            surfaceId = new SurfaceId();
            return false;
        }

        public override string ToString()
        {
            return "<" + ConnectivityMode + " " + ConnectionIndex + ">";
        }
    }
}
