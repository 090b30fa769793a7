/*
 * Builds the talkback block for an output bus by asking the DSP manager store for a bool function
 * bound to the DSP's talkback-enable parameter, and stores that function if one is returned. When
 * no parameter number is known or the lookup fails, only error traces are written and the block
 * holds no talkback function.
 */
using System.Diagnostics;

using PRIRORA.AudioServer.Common.ProcessingBlockLib;
using PRIRORA.ControlRoomCore.DspComms;
using PRIRORA.DisplayUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.Assigner;
using PRIRORA.SimpleControlProtocol.DspManagement;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AudioServer.ProcessingBlockLib
{
	internal class TalkbackProcessingBlock : ProcessingBlock
	{
		private static readonly SeverityTraceSource s_trace =
			new SeverityTraceSource("TalkbackProcessingBlock", SourceLevels.Information);

		public TalkbackProcessingBlock(AssignerRegularity regularity, int regular) :
			base(regularity, regular, AutoSection.Talkback, ColourConstants.TalkbackColour)
		{
			DspItemNumber? coEfNum = null;

			// Only Prirora12 regularities have a known talkback parameter; any other regularity
			// is left without one.
			if (regularity.IsPrirora12Regularity())
			{
				coEfNum = new Prirora12DspParameterNumber(Prirora12DspParameters.OUTPUT_BUS_TALKBACK_ENABLE);
			}
			else
			{
				// coEfNum stays null here, so the check below also fails. A non-Prirora12
				// regularity therefore logs both errors.
				s_trace.TraceEvent(TraceEventType.Error,
					$"No coefficient/parameter numbers known for regularity {Regularity}");
			}

			// The null check comes first, so the store is queried only when a parameter number
			// exists. On connection, the function's own value is sent to the DSP, and it starts
			// false.
			if (coEfNum != null &&
			    Singleton<DspManagerStore>.Instance.GetParameterBoolGenericFunction(coEfNum,
				    new FunctionId("Talkback", regularity, regular),
				    BoolValueEventArgs.False, StandardLegends.TalkbackLegends,
				    GenericFunctionStorageClass.TalkbackStorage, OnConnectionDataFlow.SendOurValueToDsp,
				    out ParameterBoolGenericFunction? talkBackBlockFunction))
			{
				StoreFunction(talkBackBlockFunction);
			}
			else
			{
				s_trace.TraceEvent(TraceEventType.Error,
					$"Failed to get Parameter Function for Talkback on Path {Regularity} {Regular}");
			}
		}
	}
}
