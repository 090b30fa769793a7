/*
 * Sorts a DspHardwareVariant into the T80, TE2, T25 and TE1 groups by exact value comparison. T25
 * matches two variant values and the others one each; an unlisted value matches no group.
 */
using Options;

namespace PRIRORA.NetworkTypes {
	public static class DspHardwareVariantExtensions {
		public static bool IsT80(this DspHardwareVariant hv) {
			return hv == DspHardwareVariant.DualIntelXeonE52680V2;
		}

		public static bool IsTE2(this DspHardwareVariant hv) {
			return hv == DspHardwareVariant.SingleIntelXeonGold6230R;
		}

		public static bool IsT25(this DspHardwareVariant hv) {
			return hv == DspHardwareVariant.SingleIntelXeonE52618LV4 ||
			       hv == DspHardwareVariant.SingleIntelXeonE52618LV4_MoboX10SRWF;
		}

		public static bool IsTE1(this DspHardwareVariant hv) {
			return hv == DspHardwareVariant.SingleIntelXeonSilver4210R;
		}
	}
}
