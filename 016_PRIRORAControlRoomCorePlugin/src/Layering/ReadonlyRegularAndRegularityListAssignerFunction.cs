using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Layering {
    /// <summary>
    /// An assigner function intended to send a readonly list of <see cref="RegularAndRegularity"/>s to displays. As its
    /// name implies, it will ignore inputs received from the displays, and will send nothing to the displays unless
    /// specifically instructed to to so. The contents of the list correspond to the DAW channels that have had daw plug-in
    /// layers opened on them.
    /// </summary>
    public class ReadonlyRegularAndRegularityListAssignerFunction : AssignerFunction {
        public ReadonlyRegularAndRegularityListAssignerFunction(FunctionId functionId)
            : base(functionId,
                DisplayAs.NotSet, s_defaultEmptyValue, InputValidity.Ignore, OutputValidity.OriginatingDisplayOnly,
                DisplayUnits.NotSet) {
        }

        /// <summary>
        /// Provides direct access to the list of regulars and regularities
        /// </summary>
        public IReadOnlyList<RegularAndRegularity> RegularAndRegularities {
            // Reads back whatever was last sent, so the list always matches the displays; before
            // the first send it is the shared empty list.
            get {
                var outVal = LastDisplayedValue as RegularAndRegularityListValueEventArgs;
                if (outVal == null)
                    return s_defaultEmptyValue.RegularAndRegularities;
                else
                    return outVal.RegularAndRegularities;
            }
        }

        /// <summary>
        /// Send the new list of <see cref="RegularAndRegularity"/>s to all displays.
        /// </summary>
        /// <param name="newValue">The list of <see cref="RegularAndRegularity"/>s to send, or <see langword="null"/>
        /// to send an empty list (What? Seems a strange thing to do...but it's part of the API so...you be the judge.)</param>
        public void SendValue(List<RegularAndRegularity> newValue) {
            // No protection here. We're just strictly doing this to override the Ability to send
            // (since the required ability isn't hittable). However, it's up to
            // the caller to only allow calling this function when we have the need to
            // send this out.
            SendToDisplays(newValue != null ? new RegularAndRegularityListValueEventArgs(newValue) : s_defaultEmptyValue);
        }

        /// <summary>
        /// Input is ignored by design (InputValidity.Ignore), so display input never changes the
        /// list.
        /// </summary>
        protected internal override void Input(ValueEventArgs e) {
        }

        /// <summary>
        /// One shared empty instance serves both as the initial display value and as the value sent
        /// for a null list; it must never be mutated.
        /// </summary>
        private static readonly RegularAndRegularityListValueEventArgs s_defaultEmptyValue = new(new());
    }
}
