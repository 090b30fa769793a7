using System.Text;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.ControlRoomCore.AssignerConfig.SelectedParamGroupSwapping;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
	/// <summary>
	/// Static helper class that creates the function groups and maps the parameter functions for the Tile Manager
	/// plugin Uf1 user interface (button 1 of encoder when the Tile Manager plugin is selected).
	/// </summary>
	static class ParameterPageMapperCreator
	{
		#region Static methods

		/// <summary>
		/// Adds two group slots, the switch function followed by either the top string function or
		/// a blank placeholder. Other builders depend on this fixed two-slot width. pluginFuncName
		/// is optional, and when given it is registered on pageNum so the plugin can override the
		/// switch.
		/// </summary>
		public static void AddSwitchFunction(SelectedPluginFunctionGroup funcGroup,
											 AssignerRegularity regularity,
											 int pageNum,
											 FunctionToPageListMapperAndSwapper funcPageMapper,
											 string funcName, 
											 string pluginFuncName,
                                             string topStringFunc)
		{
			funcGroup.AddPluginFunction(funcName);
			if (pluginFuncName != null) // Button handled by plugin
			{
				// Map in the function that can come from the plugin over-ridiing the non-plugin function
				funcPageMapper.AddFunctionToPage(pluginFuncName, pageNum, regularity);
			}
            if(topStringFunc != null)
            {
                funcGroup.AddPluginFunction(topStringFunc);
            }
            else
            {
                // The blank keeps the slot count at two when there is no top string, so that later
                // slots stay aligned.
                funcGroup.AddFunction(GroupBuilder.NoFunctionId); //dummy string
            }
		}

		/// <summary>
		/// Add a switch function for parameter page mapping where the function will never be sent to the plugin. This is so a
		/// static button label on the Uf1 display can be a "similar function" to the adjacent changing switch slots. For example
		/// a static "MGinWetDry" function can sit next to the changing "MGinBypass" that will be remapped based on the Tile Manager 
		/// parameter page.
		/// </summary>
		/// <param name="funcGroup"></param>
		public static void AddBlankSwitch(SelectedPluginFunctionGroup funcGroup)
		{
			// Two blanks match the two slots that AddSwitchFunction fills.
			funcGroup.AddFunction(GroupBuilder.NoFunctionId);
			funcGroup.AddFunction(GroupBuilder.NoFunctionId);
		}

		/// <summary>
		/// Fills four group slots for one encoder: switch, encoder, switch, encoder. Only the first
		/// pair is page-mapped for the plugin, and the repeat fills the remaining encoder slots.
		/// </summary>
		public static void AddEncoderFunction(SelectedPluginFunctionGroup funcGroup,
											  AssignerRegularity regularity,
											  FunctionToPageListMapperAndSwapper funcPageMapper,
											  int pageNum,
											  string switchFuncName,
											  string pluginSwitchFuncName,
											  string encoderFuncName,
											  string pluginEncoderFuncName)
		{
			PriroraAssert.Assert(funcGroup != null, "funcGroup provided to AddEncoderFunction in ParameterPageMapperCreator is null");
			PriroraAssert.Assert(switchFuncName != null, "switchFuncName provided to AddEncoderFunction in ParameterPageMapperCreator is null");
			PriroraAssert.Assert(encoderFuncName != null, "encoderFuncName provided to AddEncoderFunction in ParameterPageMapperCreator is null");

			funcGroup.AddPluginFunction(switchFuncName);
			if (pluginSwitchFuncName != null) // Button handled by plugin
			{
				// Map in the function that can come from the plugin over-ridiing the non-plugin function
				funcPageMapper.AddFunctionToPage(pluginSwitchFuncName, pageNum, regularity);
			}

			funcGroup.AddPluginFunction(encoderFuncName);
			if(pluginEncoderFuncName != null)	// Encoder handled by plugin
			{
				// Map in the function that can come from the plugin over-ridiing the non-plugin function
				funcPageMapper.AddFunctionToPage(pluginEncoderFuncName, pageNum, regularity);
			}

			// The repeated names are not added to funcPageMapper, so only the first copies take
			// plugin overrides.
			funcGroup.AddPluginFunction(switchFuncName); // Duplicate non mapped followng functions to fill the encoder slots
			funcGroup.AddPluginFunction(encoderFuncName);
		}


		/// <summary>
		/// Add the fixed "Prev Page" and "Next Page" functions that are always in a specific order in each function group
		/// </summary>
		/// <param name="funcGroup"></param>
		public static void AddPrevAndNextFunctions(FunctionGroup funcGroup, int pageNum, FunctionToPageListMapperAndSwapper funcPageMapper)
		{
			// Previous comes before next, so buttons bound by slot position keep their meaning on
			// every page.
			funcGroup.AddFunction(funcPageMapper.GetPrevPageFuncId(pageNum));
			funcGroup.AddFunction(funcPageMapper.GetNextPageFuncId(pageNum));
		}

		/// <summary>
		/// Four blanks match the four slots that AddEncoderFunction fills, which keeps the
		/// following functions in position.
		/// </summary>
		public static void AddBlankEncoder(FunctionGroup funcGroup)
		{
			funcGroup.AddFunction(GroupBuilder.NoFunctionId);
			funcGroup.AddFunction(GroupBuilder.NoFunctionId);

			funcGroup.AddFunction(GroupBuilder.NoFunctionId);
			funcGroup.AddFunction(GroupBuilder.NoFunctionId);
		}
		#endregion
	}
}
