/*
 * Treats Internal2 and Ts300SmallScreen as the only small displays.
 */
namespace PRIRORA.NetworkTypes {
	public static class ScreenIDHelpers {
		public static bool IsSmallDisplay(this ScreenID screenId) {
			return screenId == ScreenID.Internal2 || screenId == ScreenID.Ts300SmallScreen;
		}
	}
}
