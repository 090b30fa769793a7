#region Class Description
//*********************************************************************************************
//
// File:	        ProcessUtil.cs
//
// Description: 	Utility methods for Getting the name of the current processor and the OS.
//*********************************************************************************************
#endregion
#region Using Directives

using System;
using PRIRORA.UtilsLib;
using System.Runtime.InteropServices;
using Options;
using System.IO;
#endregion

namespace PRIRORA.TalbeVik
{
	/// <summary>
	/// Holds the process-wide hardware and software platform, which stays Unknown until set.
	/// </summary>
	public static class ProcessUtil
	{
		static ProcessUtil()
		{
			// Desktop tool and test families are fixed to PC and Windows here, so they need no
			// product platform string.
			if (Options.Options.IsDanteControllerFamily
			    || Options.Options.IsNetworkIoUpdaterFamily
			    || Options.Options.IsXlDeskFirmwareUpdaterFamily
			    || Options.Options.IsExercisesFamily
			    || Options.Options.IsGroupSnoopFamily
			    || Options.Options.IsDanteDotNetTestFamily
			    || Options.Options.IsDanteUpdateTestFamily
			    || Options.Options.IsATestHarness)
			{
				SetHardwarePlatform(HardwarePlatform.PC);
				SetSoftwarePlatform(SoftwarePlatform.Windows);
			}
		}

		public static HardwarePlatform HardwarePlatform { get; private set; }

		public static void SetHardwarePlatform(HardwarePlatform hardwarePlatform)
		{
			HardwarePlatform = hardwarePlatform;
		}

		public static SoftwarePlatform SoftwarePlatform { get; private set; }

		public static string SoftwarePlatformString => SoftwarePlatform.ToString();

		public static void SetSoftwarePlatform(SoftwarePlatform softwarePlatform)
		{
			SoftwarePlatform = softwarePlatform;
		}

		public static MacOsVersion MacOsVersion { get; private set; }

		public static string MacOsVersionString => MacOsVersion.ToString();

		public static void SetMacOsVersion(MacOsVersion macOsVersion)
		{
			MacOsVersion = macOsVersion;
		}
		
		public static void InitFromProductHardwarePlatform(string productPlatform)
		{
			// Note: always, always, always use the product's hardware platform to distinguish between these platforms. RuntimeInformation.OSArchitecture can be wrong.
			if (productPlatform.IndexOf("console", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				if (productPlatform.IndexOf("meterbridge", StringComparison.InvariantCultureIgnoreCase) >= 0)
				{
					SetHardwarePlatform(HardwarePlatform.TempestMeterBridge);
				}
				else
				{
					SetHardwarePlatform(HardwarePlatform.TempestConsole);
				}

				SetSoftwarePlatform(SoftwarePlatform.WindowsEmbedded);
			}
			else if (productPlatform.IndexOf("pc", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				SetHardwarePlatform(HardwarePlatform.PC);

				// Note: if this moves to being not inferred from the assembly's RuntimeInformation.OSArchitecture,
				// (i.e. it's specified in the executable config or determined in another way) then
				// see the OsArchitecture Options property test for which assemblies will likely need changing / dual
				// compilation to run on different OSs.
				SetSoftwarePlatform(SoftwarePlatform.Windows);
			}

			// Any string containing neither "console" nor "pc" leaves the platform Unset, unless
			// it was set earlier, and trips these asserts.
			PriroraAssert.Assert(HardwarePlatform != HardwarePlatform.Unset, "Unable to infer the hardware platform.");
			PriroraAssert.Assert(SoftwarePlatform != SoftwarePlatform.Unset, "Unable to infer the software platform.");
		}
	}
}
