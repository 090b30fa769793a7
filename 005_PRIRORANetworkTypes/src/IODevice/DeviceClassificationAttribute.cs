/*
 * Attribute that attaches a device classification, built from a title and a daisy-chain flag, to
 * any code element.
 */
using System;
namespace PRIRORA.NetworkTypes.IODevice
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DeviceClassificationAttribute : Attribute
    {
        readonly Classification m_classification;

        public DeviceClassificationAttribute(string title, bool daisyChainable = false)
        {
            // Built once here; every read returns the same instance.
            m_classification = new Classification(title, daisyChainable);
        }

        public Classification Classification
        {
            get { return m_classification; }
        }
    }
}
