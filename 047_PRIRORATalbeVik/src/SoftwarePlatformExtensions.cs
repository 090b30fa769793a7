/*
 * Extension checks on SoftwarePlatform: Windows and WindowsEmbedded both count as Windows
 * variants, while the macOS and Linux checks each match exactly one value.
 */
namespace PRIRORA.TalbeVik
{
	// Written like this so it's easier to search for.
	public static class SoftwarePlatformExtensions
	{
		public static bool IsWindowsVariant(this SoftwarePlatform softwarePlatform)
		{
			return (softwarePlatform == SoftwarePlatform.Windows)
			       || (softwarePlatform == SoftwarePlatform.WindowsEmbedded);
		}

		public static bool IsMacOS(this SoftwarePlatform softwarePlatform)
		{
			return (softwarePlatform == SoftwarePlatform.MacOS);
		}

		public static bool IsLinux(this SoftwarePlatform softwarePlatform)
		{
			return (softwarePlatform == SoftwarePlatform.Linux);
		}
	}
}
