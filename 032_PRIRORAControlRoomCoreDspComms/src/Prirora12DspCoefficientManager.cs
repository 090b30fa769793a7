/*
 * Sets up the PRIRORA12 coefficient manager. The base class gets the name PRIRORA12, and the
 * inherited coefficient store is created on the DSP connection passed in. Prirora12DspInit
 * registers one of these for unit 1.
 */
namespace PRIRORA.ControlRoomCore.DspComms
{
    using PRIRORA.SimpleControlProtocol.Connection;
    using PRIRORA.SimpleControlProtocol.DspManagement;

    /// <summary>
    /// Subclass of DspCoefficientManager to
    /// manage PRIRORA12 DSP coefficients
    /// </summary>
    public class Prirora12DspCoefficientManager : DspCoefficientManager<Prirora12DspCoefficientNumber, Prirora12DspCoefficients>
    {
        public Prirora12DspCoefficientManager(DspConnection dspConnection)
            : base("PRIRORA12")
        {
            m_coefficientStore = new DspCoefficientStore(dspConnection);
        }
    }
}
