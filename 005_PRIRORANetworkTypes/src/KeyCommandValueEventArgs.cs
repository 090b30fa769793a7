using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Event arguments for the when key commands are registered
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class KeyCommandValueEventArgs: ValueEventArgs
    {
        /// <summary>
        /// HidKeyCommand universal key used for all OSs
        /// </summary>
        [DataMember]
        [ProtoMember( 1 )]
        public List<HidKeyCommand> HidKeyCommandArrayValue { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyCommandValueEventArgs"/> class.
        /// </summary>
        public KeyCommandValueEventArgs()
        {
            // The list starts empty so that Count and foreach work without a null check.
            HidKeyCommandArrayValue = new List<HidKeyCommand>();
        }

        /// <summary>
        /// A serializer can leave the list null when the sequence was empty or absent. This
        /// restores the empty-list invariant.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialised( StreamingContext context )
        {
            if( HidKeyCommandArrayValue == null )
            {
                HidKeyCommandArrayValue = new List<HidKeyCommand>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyCommandValueEventArgs"/> class.
        /// </summary>
        /// <param name="hidKeyCommandArrayValue">Hid key command array value.</param>
        public KeyCommandValueEventArgs( List<HidKeyCommand> hidKeyCommandArrayValue )
        {
            // The caller's list is stored by reference, not copied, and it may be null.
            HidKeyCommandArrayValue = hidKeyCommandArrayValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyCommandValueEventArgs"/> class.
        /// </summary>
        /// <param name="e">The KeyCommandValueEventArgs to copy</param>
        public KeyCommandValueEventArgs( KeyCommandValueEventArgs e )
        {
            // The list is shared with e, so changes made through either instance show up in both.
            HidKeyCommandArrayValue = e.HidKeyCommandArrayValue;
        }        

        /// <summary>
        /// Determines if this instance is equal to the object
        /// </summary>
        /// <param name="obj">Object.</param>
        public override bool Equals( object obj )
        {
            return Equals( obj as KeyCommandValueEventArgs );
        }

        /// <summary>
        /// Determines if this instance is equal to the provided key command event arguments
        /// </summary>
        /// <param name="other">Other.</param>
        protected bool Equals( KeyCommandValueEventArgs other )
        {
            if( other == null )
            {
                return false;
            }

            if( ReferenceEquals( other, this ) )
            {
                return true;
            }

            if( other.GetType() != GetType() )
            {
                return false;
            }

            // This throws if either list is null. Lists are compared element by element, so order
            // matters.
            if( other.HidKeyCommandArrayValue.Count != HidKeyCommandArrayValue.Count )
            {
                return false;
            }

            for( int i = 0; i < HidKeyCommandArrayValue.Count; i++ )
            {
                // Object.Equals(a, b) is used so that null entries compare without throwing.
                if( !Equals( HidKeyCommandArrayValue[i], other.HidKeyCommandArrayValue[i] ) )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="NetworkTypes.KeyCommandValueEventArgs"/>.
        /// </summary>
        public override string ToString()
        {
            // List<T>.ToString prints only the type name. ToDisplayString lists the actual
            // commands.
            return base.ToString() + " " + HidKeyCommandArrayValue?.ToString();
        }

        /// <summary>
        /// Returns a string to be used in user facing error messages to represent this instance
        /// </summary>
        public override string ToDisplayString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // This throws if the list was set to null through the list constructor.
            foreach( HidKeyCommand keyCommand in HidKeyCommandArrayValue)
            {
                stringBuilder.Append( keyCommand ).Append( " " );
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Gets the hash code for the instance
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            int hashOut = 0;

            if( HidKeyCommandArrayValue != null )
            {
                foreach( HidKeyCommand hidKeyCommand in HidKeyCommandArrayValue )
                {
                    // Order-sensitive mix: for the hashes [a, b], the result is (a * 397) ^ b,
                    // which differs from [b, a]. An empty or null list hashes to 0.
                    hashOut = (hashOut * 397) ^ hidKeyCommand.GetHashCode();
                }
            }

            return hashOut;
        }
    }
}
