/*
 * Sets up the PRIRORA12 parameter manager. The base class gets the name PRIRORA12, and the
 * inherited parameter store is created on the DSP connection passed in. Prirora12DspInit registers
 * one of these for unit 1.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using PRIRORA.SimpleControlProtocol.Connection;
    using PRIRORA.SimpleControlProtocol.DspManagement;

    /// <summary>
    /// Subclass of DspParameterManager to
    /// manage PRIRORA12 DSP parameters
    /// </summary>
    public class Prirora12DspParameterManager : DspParameterManager<Prirora12DspParameterNumber, Prirora12DspParameters>
    {
        public Prirora12DspParameterManager(DspConnection dspConnection)
            : base("PRIRORA12")
        {
            m_parameterStore = new DspParameterStore(dspConnection);
        }
    }
}
