using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IxmeZo.DspParameters;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IxmeZo.Assigner
{
  /// <summary>
  /// Bridges an enum-valued assigner function and a SelectionDspParameter. Values from the DSP
  /// update the function, and local changes are sent back to the DSP.
  /// </summary>
  public class ParameterSelectionGenericFunction<TEnum> : EnumGenericFunction<TEnum>, IParameterFunction
      where TEnum: struct, Enum
  {
    private readonly SelectionDspParameter              m_parameter;
    private readonly OnConnectionDataFlow               m_onConnectionFlow;
   
    /// <summary>
    /// Thread that is delivering a DSP value, else null. UpdateHardware uses it to recognise an
    /// echo of a DSP update so the value is not sent straight back.
    /// </summary>
    private int?                             m_dspThreadId;

    /// <summary>
    /// Returns null when an enum entry has no DSP value. The update is then logged and nothing is
    /// sent.
    /// </summary>
    private Func<TEnum, ushort?>           m_enumToUshortConvertor;
    private Func<ushort, TEnum?>           m_ushortToEnumConvertor;

    private static readonly SeverityTraceSource s_trace
        = new SeverityTraceSource( nameof(ParameterSelectionGenericFunction<TEnum>), SourceLevels.Information );

    public event EventHandler ParameterChanged;

    /// <summary>
    /// Called when a new value has arrived from the DSP
    /// </summary>
    private void ParameterOnNewValueFromDsp( object                   sender,
                                             SelectionDspParameter.SelectionDspParameterEventArgs e )
    {
      s_trace.TraceEvent( TraceEventType.Verbose, 0,
                          nameof(ParameterOnNewValueFromDsp) + ": {0} Got new value [{1}].",
                          base.GenericAssignerFunction.Id, e );

      // Must be recorded before SetValue. SetValue may call UpdateHardware on this thread, and
      // that call has to see the id to skip sending the value back.
      m_dspThreadId = Thread.CurrentThread.ManagedThreadId;

      TEnum? newValue = m_ushortToEnumConvertor(e.Value);
      if (null != newValue)
      {
        EnumValueEventArgs<TEnum> newValueArgs = new EnumValueEventArgs<TEnum>(newValue.Value);
        s_trace.TraceEvent( TraceEventType.Verbose, 0,
                            nameof(ParameterOnNewValueFromDsp) + ": {0} SetValue to [{1}].",
                            base.GenericAssignerFunction.Id, newValueArgs );

        SetValue( newValueArgs );
      }
      else
      {
        s_trace.TraceEvent( TraceEventType.Error,
                            $"{nameof(ParameterOnNewValueFromDsp)}: Couldn't convert {e.Value} to enum value" );
      }
      // Dsp value has been set. We can now inform the assigner function that we can receive external commands
      GenericAssignerFunction.SetValidity( e.InputValid ? InputValidity.IsValid : InputValidity.NotValid,
                                           e.OutputValid ? OutputValidity.IsValid : OutputValidity.Invalid );
      m_dspThreadId = null;
    }

    protected override void UpdateHardware()
    {
      // Raised for every change, including ones that came from the DSP.
      ParameterChanged?.Invoke( this, EventArgs.Empty );
      // Null means no DSP value is being applied, so every change is sent. A change made on the
      // DSP thread while its value is applied is not sent.
      if ( null == m_dspThreadId ||
            Thread.CurrentThread.ManagedThreadId != m_dspThreadId)
      {
        // This update did not come from the DSP and therefore needs to be sent to the DSP
        s_trace.TraceEvent( TraceEventType.Verbose, 0,
                            nameof(UpdateHardware) + ": {0} Has new value [{1}] to send to the DSP.",
                            base.GenericAssignerFunction.Id, CurrentEnumValue.EnumValue );

        TEnum valueToSet = CurrentEnumValue.EnumValue;
        ushort? outgoingDspValue = m_enumToUshortConvertor(valueToSet);
        if (null != outgoingDspValue)
        {
          s_trace.TraceEvent( TraceEventType.Verbose, 0,
                              nameof(UpdateHardware) + ": {0} Sends new value [{1}] to the DSP.",
                              base.GenericAssignerFunction.Id, outgoingDspValue );

          m_parameter.SendParameter( outgoingDspValue.Value );
          return;
        }
        s_trace.TraceEvent( TraceEventType.Error,
                            $"{nameof(UpdateHardware)}: Failed to find DSP value for enum entry {valueToSet}");
      }
    }

    private void SynchroniseDspValue()
    {
      // DoNothing falls through both branches, so connecting leaves both sides unchanged.
      if (OnConnectionDataFlow.SendOurValueToDsp == m_onConnectionFlow)
      {
        // Send a C# application value to the DSP.
        UpdateHardware();
      }
      else if ( OnConnectionDataFlow.RequestValueFromDsp == m_onConnectionFlow)
      {
        // Request current value from the DSP
        s_trace.TraceEvent( TraceEventType.Verbose, 0,
                            nameof(DspHasConnected) + ": {0} Requests current value from the DSP.",
                            base.GenericAssignerFunction.Id );
        // The reply arrives through ParameterOnNewValueFromDsp, which also sets validity.
        m_parameter.RequestValueFromDsp();
      }
    }

    public void DspHasConnected()
    {
      SynchroniseDspValue();
    }
  }
}
