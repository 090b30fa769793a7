/*
 * Wraps a single Timecode as input data. It exposes the value typed through Timecode and as
 * IInputActionData through Data, so it can be matched against input actions.
 */
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.TalbeVik.InputActionLib
{
    public sealed class TimecodeInputEventArgs : InputDataEventArgs
    {
        private readonly Timecode m_data;

        public TimecodeInputEventArgs(Timecode timecode)
        {
            m_data = timecode;
        }

        public Timecode Timecode
        {
            get
            {
                return m_data;
            }
        }

        /// <summary>
        /// Returns the same reference as the Timecode property.
        /// </summary>
        public override IInputActionData Data
        {
            get
            {
                return m_data;
            }
        }
    }
}
