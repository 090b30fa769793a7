using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// An adaptor to enable LatchToMomentarySwitch's pressLatchHoldMomentary and CancellableMomentarySwitches to be paired together.
    /// </summary>
    public class LatchToCancellableMomentarySwitch :LatchToMomentarySwitch
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionName">The name of the routing target to create the momentary switch for</param>
        /// <param name="originalFunctionRegularity">The regularity of the routing target</param>
        /// <param name="originalFunctionRegular">The regular of the routing target</param>
        /// <param name="originalFunctionIndex">The index of the routing target</param>
        /// <param name="momentarySwitchFunctionName">The name of the function to be created</param>
        /// <param name="momentarySwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        /// <param name="originalFunctionLocation">The location of the routing target</param>
        /// <param name="momentaryIntercancelSet">The set of cancellable and latchable functions this function should be cancelled by</param>
        public LatchToCancellableMomentarySwitch(
            string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex,
            string momentarySwitchFunctionName,
            MomentaryIntercancelSet momentaryIntercancelSet,
            string[] momentarySwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Global
            ) :
            this(
                new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
                momentarySwitchFunctionName,
                momentaryIntercancelSet,
                momentarySwitchFunctionLegends,
                originalFunctionLocation
            )
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="originalFunctionId">The id of the function to wrap</param>
        /// <param name="momentarySwitchFunctionName">The name of the function to be created</param>
        /// <param name="momentaryIntercancelSet">The set of cancellable and latchable functions this function should be cancelled by</param>
        /// <param name="momentarySwitchFunctionLegends">The legends to pass to the created function. If left out defaults to <c>----</c></param>
        /// <param name="originalFunctionLocation">The location of the routing target</param>
        public LatchToCancellableMomentarySwitch(
            FunctionId originalFunctionId,
            string momentarySwitchFunctionName,
            MomentaryIntercancelSet momentaryIntercancelSet,
            string[] momentarySwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.Global
            ) : base(
                new NetworkFunctionId(originalFunctionId, location: originalFunctionLocation),
                momentarySwitchFunctionName,
                pressLatchHoldMomentary: true,
                momentarySwitchFunctionLegends: momentarySwitchFunctionLegends
                )
        {
            // The base constructor has already created m_switchFunction with
            // pressLatchHoldMomentary on, so registering it here lets its short presses cancel the
            // others in the set. A null set would throw inside
            // RegisterWithMomentaryIntercancelSet.
            m_switchFunction.RegisterWithMomentaryIntercancelSet(momentaryIntercancelSet);
        }
    }
}
