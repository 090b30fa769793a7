/*
 * Drives two read-only red LEDs, one showing that a page down is available and one showing a page
 * up, both starting Off. The LEDs are updated from the scribble router's page pair. For each
 * direction, a locked two-to-one switch combines a scroll function with its LED. Per
 * TwoToOneSwitchCreator, the scroll function supplies the input, and the LED function supplies the
 * output and colour.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.Daw.HuiPluginEditor.Scribbles;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.Daw.HuiPluginEditor
{
public class PluginEditorParamPageFunctions
{
	public PluginEditorParamPageFunctions(int port)
	{
		m_pageDownLedFunction = new ReadonlyLedAssignerFunction("PluginPageDownAvailableLed",
		                                                        AssignerRegularity.DawControlMidiPort,
		                                                        port,
		                                                        0,
		                                                        LedStatus.Off,
		                                                        null,
		                                                        LedColourType.RedButton);

		m_pageUpLedFunction = new ReadonlyLedAssignerFunction("PluginPageUpAvailableLed",
		                                                      AssignerRegularity.DawControlMidiPort,
		                                                      port,
		                                                      0,
		                                                      LedStatus.Off,
		                                                      null,
		                                                      LedColourType.RedButton);

		// The LED function's name is passed as the off function, which links this switch's output
		// to the page-down LED created above.
		TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("PluginScrollDown",
		                                                            "PluginPageDownAvailableLed",
		                                                            "PluginScrollDownSwitch",
		                                                            AssignerRegularity.DawControlMidiPort,
		                                                            port);

		TwoToOneSwitchCreator.CreateLockedInputOutputTwoToOneSwitch("PluginScrollUp",
		                                                            "PluginPageUpAvailableLed",
		                                                            "PluginScrollUpSwitch",
		                                                            AssignerRegularity.DawControlMidiPort,
		                                                            port);
	}

	public void OnParamPageInformationChanged(object sender, System.EventArgs e)
	{
		// Events from senders other than a ScribbleTextRouter are ignored, and the LEDs keep their
		// last state.
		var router = sender as ScribbleTextRouter;

		if (router != null)
		{
			var pageInfo = router.ParamPageInformation;

			// When both values are equal, up is always Off and down is On only when the value is
			// above 1. For example, (3,3) gives down On and up Off, while (1,1) gives both Off.
			if (pageInfo.Item1 == pageInfo.Item2)
			{
				m_pageDownLedFunction.SendLedStatusToDisplays((pageInfo.Item1 <= 1) ? LedStatus.Off : LedStatus.On);
				m_pageUpLedFunction.SendLedStatusToDisplays(LedStatus.Off);
			}

			// When Item2 is larger, up is On and down depends on Item1 being above 1. For example,
			// (1,3) gives down Off and up On, while (2,3) gives both On. When Item1 is larger, as
			// in (4,2), neither branch runs and both LEDs keep their previous state.
			if (pageInfo.Item2 > pageInfo.Item1)
			{
				m_pageDownLedFunction.SendLedStatusToDisplays((pageInfo.Item1 > 1) ? LedStatus.On : LedStatus.Off);
				m_pageUpLedFunction.SendLedStatusToDisplays(LedStatus.On);
			}
		}
	}

	private readonly ReadonlyLedAssignerFunction m_pageDownLedFunction;
	private readonly ReadonlyLedAssignerFunction m_pageUpLedFunction;
}
}
