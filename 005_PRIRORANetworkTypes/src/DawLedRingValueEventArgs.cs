/*
 * Decodes a packed LED ring value into its mode, level and centre LED flag, and expands it into
 * on/off states for 11 ring LEDs. The single int is the only state, and equality and hashing use
 * it alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.Severity;

namespace PRIRORA.NetworkTypes
{
    [DataContract, ProtoContract]
    public class DawLedRingValueEventArgs : ValueEventArgs
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DawLedRiingValueEventArgs");
        public enum LedRingMode : byte
        {
            SingleDot = 0x0,
            BoostCut = 0x1,
            Wrap = 0x2,
            Spread = 0x3,
        }

        /// <summary>
        /// With value 0 the level is 0, so every LED in GetIndividualLedStates is off.
        /// </summary>
        public static readonly DawLedRingValueEventArgs Off = new DawLedRingValueEventArgs(0);

        [DataMember, ProtoMember(1)]
        readonly int m_ledRingValue;

        public int CombinedLedRingValue => m_ledRingValue;

	    /// <summary>
	    /// Bits 4-5 hold the mode, bits 0-3 the level and bit 6 the centre LED; for 0x5A the mode
	    /// is 1 (BoostCut), the level is 10 and the centre LED is on.
	    /// </summary>
	    public LedRingMode LedMode => (LedRingMode) ((CombinedLedRingValue & 0x30) >> 4);
        public int LedValue => CombinedLedRingValue & 0x0f;
        public bool CentreLedState => (CombinedLedRingValue & 0x40) != 0;

	    public DawLedRingValueEventArgs(int ledRingValue)
	    {
		    m_ledRingValue = ledRingValue;
	    }

	    public DawLedRingValueEventArgs()
	    {}

	    public override string ToString()
	    {
            return base.ToString() + ' ' + CombinedLedRingValue;
        }

        public override string ToDisplayString()
        {
            return $"0x{CombinedLedRingValue:X2}";
        }    
                       
        /// <summary>
        /// Entry i-1 is LED i, for LEDs 1 to 11 with LED 6 in the middle; the centre LED bit is not
        /// part of this list.
        /// </summary>
        public List<bool> GetIndividualLedStates()
        {
            var states = new List<bool>(11);

            var mode = LedMode;
            var value = LedValue;

            for (var i = 1; i <= 11; ++i)
            {
                bool isSet;
                if (value == 0)
                {
                    isSet = false;
                }
                else
                {
                    switch (mode)
                    {
                        case LedRingMode.SingleDot:
                            // Lights only the LED equal to the level, so levels 12 to 15 light
                            // none.
                            isSet = (value == i);
                            break;
                        case LedRingMode.BoostCut:
                            // Fills from the level to LED 6: level 3 lights 3 to 6, level 9 lights
                            // 6 to 9, and level 6 lights only LED 6.
                            if (value <= 6)
                            {
                                isSet = i >= value && i <= 6;
                            }
                            else
                            {
                                isSet = i >= 6 && i <= value;
                            }
                            break;
                        case LedRingMode.Wrap:
                            // Fills from LED 1 up to the level; level 4 lights 1 to 4, and levels
                            // 11 to 15 light all eleven.
                            isSet = value >= i;
                            break;
                        case LedRingMode.Spread:
                            // Spreads out from LED 6 by half the level, rounded down: level 5
                            // lights 4 to 8, and level 1 lights only LED 6.
                            isSet = (Math.Abs(i - 6) <= (value / 2));
                            break;
                        default:
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                "GetIndividualLedStates: Unsupported LedRingMode {0}.", mode);
                            isSet = false;
                            break;
                    }
                }

                states.Add(isSet);
            }

            return states;
        }
        
        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance with the same value is not
        /// equal.
        /// </summary>
        public bool Equals(DawLedRingValueEventArgs other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (other.GetType() != GetType())
            {
                return false;
            }
            
            return CombinedLedRingValue.Equals(other.CombinedLedRingValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            return Equals(obj as DawLedRingValueEventArgs);
        }

        /// <summary>
        /// Uses the same single value as Equals, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return CombinedLedRingValue.GetHashCode();
            }
        }
    }
}
