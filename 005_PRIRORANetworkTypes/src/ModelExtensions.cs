/*
 * Classifies Model values into product families, hardware targets and feature rules. The family
 * checks are fixed value lists, except IsInCurrentSystemFamily, which reads the global Options
 * flags. The four Targets checks feed GetSupportedAudioProcessingPacks, which picks its pack list
 * from the first rule that matches.
 */
using Options;

namespace PRIRORA.NetworkTypes {
	public static class ModelExtensions {
		public static bool IsInLiveFamily(this Model model) {
			switch (model) {
				case Model.L100:
				case Model.L100Plus:
				case Model.L200:
				case Model.L200Plus:
				case Model.L300:
				case Model.L350:
				case Model.L350Plus:
				case Model.L450:
				case Model.L500:
				case Model.L500Plus:
				case Model.L550:
				case Model.L550Plus:
				case Model.L650:
					return true;

				default:
					return false;
			}
		}

		public static bool IsInBroadcastFamily(this Model model) {
			return model.IsS300() ||
			       model.IsS500() ||
			       model.IsTcr();
		}

		/// <summary>
		/// The live flag wins if both flags are set; if neither is set, every model returns false.
		/// </summary>
		public static bool IsInCurrentSystemFamily(this Model model) {
			if (Options.Options.IsLiveFamily) {
				return model.IsInLiveFamily();
			}
			return Options.Options.IsBroadcastFamily && model.IsInBroadcastFamily();
		}

		/// <summary>
		/// T500 with no suffix counts here and also targets T80 below.
		/// </summary>
		public static bool IsS500(this Model model) {
			return model == Model.T500 ||
			       model == Model.T500_T25 ||
			       model == Model.T500_TE1 ||
			       model == Model.T500_TE2;
		}

		public static bool IsS300(this Model model) {
			return model == Model.T300_T25 ||
			       model == Model.T300_T80 ||
			       model == Model.T300_TE1 ||
			       model == Model.T300_TE2;
		}

		public static bool IsTcr(this Model model) {
			return model == Model.TCR_T25 ||
			       model == Model.TCR_T80 ||
			       model == Model.TCR_TE1 ||
			       model == Model.TCR_TE2;
		}

		public static bool TargetsT80(this Model model) {
			switch (model) {
				case Model.T500:
				case Model.T300_T80:
				case Model.TCR_T80:
					return true;

				default:
					return false;
			}
		}

		public static bool TargetsT25(this Model model) {
			switch (model) {
				case Model.T500_T25:
				case Model.T300_T25:
				case Model.TCR_T25:
					return true;

				default:
					return false;
			}
		}

		public static bool TargetsTE1(this Model model) {
			switch (model) {
				case Model.T500_TE1:
				case Model.T300_TE1:
				case Model.TCR_TE1:
					return true;

				default:
					return false;
			}
		}

		public static bool TargetsTE2(this Model model) {
			switch (model) {
				case Model.T500_TE2:
				case Model.T300_TE2:
				case Model.TCR_TE2:
					return true;

				default:
					return false;
			}
		}

		// L300:T500,JAL500 L500,JAL500PLUS, no XLight support
		// All others support
		public static bool IsXLightSupported(this Model model) {
			// Every model other than L300, L500 and L500Plus returns true, broadcast models
			// included.
			return model != Model.L300 && model != Model.L500 && model != Model.L500Plus;
		}

		// L450 / L550 / L650, first port is the dual port
		public static bool IsXLightPortFitted(this Model model, int portNumber) {
			// Only L450, L550 and L650 lose a port. L550 with port 1 gives false; L550 with port
			// 2, or L100 with port 1, gives true.
			return !(model == Model.L450 || model == Model.L550 || model == Model.L650) || portNumber != 1;
		}

		/// <summary>
		/// The checks run in order. Live models and T80 or T25 targets get None only, TE1 targets
		/// add Pack1-Pack2, and TE2 targets add Pack1-Pack5. Anything unmatched falls back to None.
		/// Each call returns a new array, so callers may modify it.
		/// </summary>
		public static AudioProcessingPack[] GetSupportedAudioProcessingPacks(this Model model) {
			if (model.IsInLiveFamily()) {
				return new[] {
					AudioProcessingPack.None,
				};
			}
			if (model.TargetsT80() || model.TargetsT25()) {
				return new[] {
					AudioProcessingPack.None,
				};
			}
			if (model.TargetsTE1()) {
				return new[] {
					AudioProcessingPack.None,
					AudioProcessingPack.Pack1,
					AudioProcessingPack.Pack2,
				};
			}
			if (model.TargetsTE2()) {
				return new[] {
					AudioProcessingPack.None,
					AudioProcessingPack.Pack1,
					AudioProcessingPack.Pack2,
					AudioProcessingPack.Pack3,
					AudioProcessingPack.Pack4,
					AudioProcessingPack.Pack5,
				};
			}

			return new[] {
				AudioProcessingPack.None,
			};
		}

		// 2022/07/18: Only Live+ models require licences
		public static bool RequiresLicence(this Model model) {
			// This is the same set of four models as ShouldDisplayGreenPlusPack;
			// ShouldDisplayGrayPlusPack lists their non-Plus counterparts.
			return model == Model.L100Plus || model == Model.L200Plus || model == Model.L350Plus || model == Model.L550Plus;
		}

		public static bool ShouldDisplayGrayPlusPack(this Model model) {
			return model == Model.L100 || model == Model.L200 || model == Model.L350 || model == Model.L550;
		}

		public static bool ShouldDisplayGreenPlusPack(this Model model) {
			return model == Model.L100Plus || model == Model.L200Plus || model == Model.L350Plus || model == Model.L550Plus;
		}
	}
}
