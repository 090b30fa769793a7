using PRIRORA.IxmeZo.Connection;
using PRIRORA.IxmeZo.DspCoefficients;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.IxmeZo.DspManagement
{
    /// <summary>
    /// Holds one coefficient object per number and index, for the life of the store. It remembers
    /// them so their last values can be pushed again after reconnection.
    /// </summary>
    public class DspCoefficientStore
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(DspCoefficientStore));

        readonly DspConnection m_dspConnection;
        readonly Dictionary<CoefficientIdentity, DspCoefficient> m_coefficients = new Dictionary<CoefficientIdentity, DspCoefficient>();

        public DspCoefficientStore(DspConnection dspConnection)
        { 
            m_dspConnection = dspConnection; 
            // The subscription is never removed, so the connection keeps this store alive.
            m_dspConnection.OnConnectedAndReadyStateChanged += ConnectedAndReadyStateChanged;
        }

        /// <summary>
        /// To cope with the DSP restarting when it's connection is lost and then gained again, we watch out for when the
        /// DSP connection comes online and if it's connected and ready, we:
        /// * go through all the known coefficients
        /// * and trigger them to resend themselves 
        /// </summary>
        private void ConnectedAndReadyStateChanged(object sender, EventArgs e)
        {
            if (m_dspConnection.DspIsConnectedAndReady)
            {
                ResendDspCoefficients();
            }
        }

        /// <summary>
        /// The first request for a key fixes its concrete type. Later calls return that instance
        /// whatever type they pass. The type needs a constructor taking a DspConnection and a
        /// CoefficientIdentity.
        /// </summary>
        public DspCoefficient GetCoefficient(Type coefficientType, UInt16 coefficientNumber, UInt16 coefficientIndex)
        {
            PriroraAssert.Assert(coefficientType.IsSubclassOf(typeof(DspCoefficient)), "The type MUST be a type of DSP coefficient!");
            lock (m_coefficients)
            {
                CoefficientIdentity coefficientKey = new CoefficientIdentity(coefficientNumber, coefficientIndex);
                if (m_coefficients.TryGetValue(coefficientKey, out DspCoefficient dspCoefficient))
                {
                    return dspCoefficient;
                }
                // Creating inside the lock ensures concurrent callers get one shared instance per
                // key.
                dspCoefficient = (DspCoefficient)Activator.CreateInstance(coefficientType, m_dspConnection, coefficientKey);
                m_coefficients.Add(coefficientKey, dspCoefficient);
                return dspCoefficient;
            }
        }

        private void ResendDspCoefficients()
        {
            // To avoid deadlocks only lock to create a copy of the values
            List<DspCoefficient> valueCollection;
            lock (m_coefficients)
            {
                valueCollection = new List<DspCoefficient>(m_coefficients.Values);
            }
            // Each coefficient is resent outside the lock, so a resend that calls back into
            // GetCoefficient cannot deadlock.
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Resending {0} coefficients", valueCollection.Count);
            foreach (DspCoefficient dspCoefficient in valueCollection)
            {
                // Call resend on each coefficient after unlocking
                dspCoefficient.ResendLastValue();
            }
        }
    }
}
