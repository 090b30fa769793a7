/*
 * Init creates one PerDawLayerPluginEditorFunctions set for every DAW layer, and it may run only
 * once. The constructor is private, so only Init creates instances, and no reference to them is
 * kept here.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
	public class HuiPluginEditor
	{
		private HuiPluginEditor(int dawLayerRegular)
		{
			new PerDawLayerPluginEditorFunctions(dawLayerRegular);
		}


		public static void Init()
		{
			PriroraAssert.Assert(!s_doneInit);

			foreach (int dawLayerRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawLayer))
			{
				new HuiPluginEditor(dawLayerRegular);
			}

			s_doneInit = true;
		}

		private static bool s_doneInit;
	}
}
