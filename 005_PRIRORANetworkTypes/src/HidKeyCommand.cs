using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Both serializers see only the private fields. The properties have private setters, so a
    /// command cannot be changed once it is built.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class HidKeyCommand
    {
        /// <summary>
        /// First Hid value
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        private HidKeyboardModifierKeys m_modifiers;

        /// <summary>
        /// Second Hid value
        /// </summary>
        [DataMember]
        [ProtoMember( 2 )]
        private HidKeyboardKeyCode m_hidKeyCode;

        /// <summary>
        /// Milliseconds to delay before performing the keystroke
        /// </summary>
        [DataMember]
        [ProtoMember( 3 )]
        private int m_msDelayBefore;

        /// <summary>
        /// Gets the <see cref="PRIRORA.NetworkTypes.HidKeyboardModifierKeys"/>.
        /// </summary>
        /// <value>The hid modifiers value.</value>
        public HidKeyboardModifierKeys Modifiers { get => m_modifiers; private set => m_modifiers = value; }

        /// <summary>
        /// Gets the Hid key code.
        /// </summary>
        /// <value>The Hid key code value.</value>
        public HidKeyboardKeyCode HidKeyCode { get => m_hidKeyCode; private set => m_hidKeyCode = value; }

        /// <summary>
        /// The number of milliseconds to wait before sending this keystroke
        /// </summary>
        /// <value> milliseconds to delay</value>
        public Int32 MsDelayBefore { get => m_msDelayBefore; private set => m_msDelayBefore = value; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkTypes.HidKeyCommand"/> class.
        /// </summary>
        /// <param name="modifiers">Modifiers.</param>
        /// <param name="hidKeyCode">Hid key code.</param>
        public HidKeyCommand( HidKeyboardModifierKeys modifiers, HidKeyboardKeyCode hidKeyCode, Int32 msDelayBefore = 0 )
        {
            Modifiers = modifiers;
            HidKeyCode = hidKeyCode;
            MsDelayBefore = msDelayBefore;
        }
        /// <summary>
        /// Parameterless constructor used by deserialization. It leaves every field at its default
        /// value.
        /// </summary>
        public HidKeyCommand() { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">Other.</param>
        public HidKeyCommand( HidKeyCommand other )
        {
            // Values are copied field by field, so the copy shares no state with other. The other
            // instance must not be null.
            HidKeyCode = other.HidKeyCode;
            Modifiers = other.Modifiers;
            MsDelayBefore = other.MsDelayBefore;
        }

        /// <summary>
        /// Equals the specified other and HidKey are equal.
        /// </summary>
        /// <param name="other">Other.</param>
        public virtual bool Equals( HidKeyCommand other )
        {
            if( other == null )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }

            // All three fields, including the delay, take part in equality. Two identical
            // keystrokes with different delays are therefore not equal.
            return Modifiers == other.Modifiers && HidKeyCode == other.HidKeyCode && MsDelayBefore == other.MsDelayBefore;
        }

        /// <summary>
        /// Gets the hash code for HidKey
        /// </summary>
        /// <returns>The hash code.</returns>
        public override Int32 GetHashCode()
        {
            // The raw delay is XORed into the hash, which keeps the hash consistent with Equals.
            // Because of XOR, swapping equal bit patterns between fields gives the same hash.
            return Modifiers.GetHashCode() ^ HidKeyCode.GetHashCode() ^ MsDelayBefore;  //do not use a MsDelay hashCode
        }

        /// <summary>
        /// Equals the specified obj and HidKey are equal.
        /// </summary>
        /// <param name="obj">Object.</param>
        public override bool Equals( Object obj )
        {
            return Equals( obj as HidKeyCommand );
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="NetworkTypes.HidKeyCommand"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="NetworkTypes.HidKeyCommand"/>.</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append( "[HidKeyCode: " ).Append( HidKeyCode ).Append( "]" );
            stringBuilder.Append( "[HidModifiers: " ).Append( Modifiers ).Append( "]" );
            stringBuilder.Append( "[MsDelayBefore: " ).Append( MsDelayBefore ).Append( "]" );

            return stringBuilder.ToString();
        }
    }
}
