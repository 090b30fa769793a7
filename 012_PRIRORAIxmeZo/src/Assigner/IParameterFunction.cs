/*
 * Contract for a DSP-linked parameter: notified when the DSP connects, and raises an event when
 * its value changes.
 */
using System;

namespace PRIRORA.IxmeZo.Assigner
{
  internal interface IParameterFunction
  {
    void DspHasConnected();

    event EventHandler ParameterChanged;
  }
}
