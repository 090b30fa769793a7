/*
 * Holds one keystroke as a modifier value plus separate Mac and PC scan codes, serialized field by
 * field for both DataContract and protobuf. Two commands are equal only when all three integers
 * match.
 */
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class KeyCommand
    {
        //Commands for keys that should not have a mac and/or pc scancode
        public const int NoScanCode = -1;

        /// <summary>
        /// Protobuf reads these fields by the member numbers 1 to 3, so changing a number stops
        /// earlier data from filling the same field.
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private int m_modifiers;

        [DataMember]
        [ProtoMember( 2 )]
        private int m_macScanCode;

        [DataMember]
        [ProtoMember( 3 )]
        private int m_pcScanCode;

        public int Modifiers { get => m_modifiers; private set => m_modifiers = value; }

        public int MacScanCode { get => m_macScanCode; private set => m_macScanCode = value; }

        public int PcScanCode { get => m_pcScanCode; private set => m_pcScanCode = value; }

        public KeyCommand( int modifiers, int macScanCode, int pcScanCode )
        {
            Modifiers = modifiers;
            MacScanCode = macScanCode;
            PcScanCode = pcScanCode;
        }

        /// <summary>
        /// All three fields stay zero until deserialization sets them, and zero is not NoScanCode.
        /// </summary>
        public KeyCommand()
        {
            //protobuf deserialization
        }

        /// <summary>
        /// Reads the properties of other, so a null other throws NullReferenceException.
        /// </summary>
        public KeyCommand( KeyCommand other )
        {
            Modifiers = other.Modifiers;
            MacScanCode = other.MacScanCode;
            PcScanCode = other.PcScanCode;
        }


        public virtual bool Equals( KeyCommand other )
        {
            if( other == null )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }
            return Modifiers == other.Modifiers && MacScanCode == other.MacScanCode && PcScanCode == other.PcScanCode;
        }

        public override int GetHashCode()
        {
            // An int hashes to its own value, so modifiers 1, Mac 2 and PC 3 give 1^2^3 = 0, the
            // same as an all-zero command. Equals still tells such pairs apart.
            return Modifiers.GetHashCode() ^ MacScanCode.GetHashCode() ^ PcScanCode.GetHashCode();
        }

        public override bool Equals( object obj )
        {
            // A non-KeyCommand object becomes null through as, so the result is false.
            return Equals( obj as KeyCommand );
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append( "[MacScanCode: " ).Append( MacScanCode ).Append( "]" );
            stringBuilder.Append( "[PcScanCode: " ).Append( PcScanCode ).Append( "]" );
            stringBuilder.Append( "[Modifiers: " ).Append( Modifiers ).Append( "]" );
            return stringBuilder.ToString();
        }
    }
}
