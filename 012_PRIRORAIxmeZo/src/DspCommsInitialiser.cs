using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.IxmeZo.DspParameterMessages;

namespace PRIRORA.IxmeZo
{
    /// <summary>
    /// Touching any static member runs the static constructor, which forces each incoming message
    /// type to register its creator with the factory before a buffer is parsed.
    /// </summary>
    public static class DspCommsInitialiser
    {
        // Static Constructor Naming Rule : Do not give the static constructor an access modifier (private, public, etc.). 
        // A call to the static constructor cannot be made directly and it cannot have an access mofidier. 
        // A static constructor is automatically called by the runtime when any static members or any instances of the class is accessed.
        static DspCommsInitialiser()
        {
            // Ensure that static constructor of the specific Message types has been executed - this ensures that the message creation delegates have been registered with factory
            ValueBoolParameterDspMessage.Initialise();
            // Each Initialise call is empty; calling it is enough to run that type's static
            // constructor and its registration.
            ValueLinearGainParameterDspMessage.Initialise();
            ValueIntParameterDspMessage.Initialise();
            ValueSelectionParameterDspMessage.Initialise();
            MeterValueTableDspMessage.Initialise();
            ProtocolVersionInformationDspMessage.Initialise();
            DspVersionInformationDspMessage.Initialise();
        }

        /// <summary>
        /// Call this method to ensure the static constructor has been executed.
        /// </summary>
        public static void Initialise()
        {
            // Intentionally left empty.
        }
    }
}
