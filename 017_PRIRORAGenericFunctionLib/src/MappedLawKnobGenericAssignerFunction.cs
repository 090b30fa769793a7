/*
 * Extends the knob assigner with a mapped law: a list of control reference points, a list of
 * matching function values, and flags for holding the first and last sections constant. These are
 * stored at construction and copied into a MappedLawRealPrepareEventArgs whenever prepare data is
 * collated. Acceleration is fixed at NaN and skew at DefaultSkew, so such a knob uses the base's
 * shared default settings whenever inverted, infinite rotation and top-down travel are also left
 * at their defaults.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class MappedLawKnobGenericAssignerFunction : KnobGenericAssignerFunction
    {
        /// <summary>
        /// The lists are kept by reference and handed to the prepare data as given, so changes made
        /// through another reference to the same list objects show up there too.
        /// </summary>
        private readonly IReadOnlyList<double> m_mappedControlRefPoints;
        private readonly IReadOnlyList<double> m_mappedFunctionValues;
        private readonly bool m_firstSectionConstantValue;
        private readonly bool m_lastSectionConstantValue;


        /// <summary>
        /// Convenience overload that builds the FunctionId from its parts and forwards everything
        /// else to the other constructor.
        /// </summary>
        public MappedLawKnobGenericAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            DisplayAs displayAs,
            string[] legends,
            RealGenericFunction genFunc,
            IReadOnlyList<double> mappedControlRefPoints,
            IReadOnlyList<double> mappedFunctionValues,
            bool firstSectionConstantValue = false,
            bool lastSectionConstantValue = false,
            bool inverted = false,
            ScaleType scale = ScaleType.Wide,
            double travelMultiplier = 1.0,
            DisplayUnits displayUnits = DisplayUnits.RealNoUnits,
            LinkBehaviour linkingBehaviour = LinkBehaviour.Auto,
            bool infiniteRotation = false,
            bool topDownVerticalTravel = false)
                : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, mappedControlRefPoints, mappedFunctionValues, firstSectionConstantValue, lastSectionConstantValue, inverted, scale, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation, topDownVerticalTravel) { }

        /// <summary>
        /// The defaults reuse the base class's protected constants, which keeps this constructor's
        /// defaults matched to the knob's own.
        /// </summary>
        public MappedLawKnobGenericAssignerFunction(
            FunctionId functionId,
            DisplayAs displayAs,
            string[] legends,
            RealGenericFunction genFunc,
            IReadOnlyList<double> mappedControlRefPoints,
            IReadOnlyList<double> mappedFunctionValues,
            bool firstSectionConstantValue = false,
            bool lastSectionConstantValue = false,
            bool inverted = DefaultInverted,
            ScaleType scale = DefaultScaleType,
            double travelMultiplier = DefaultTravelMultiplier,
            DisplayUnits displayUnits = DisplayUnits.RealNoUnits,
            LinkBehaviour linkingBehaviour = DefaultLinkingBehaviour,
            bool infiniteRotation = DefaultInfiniteRotation,
            bool topDownVerticalTravel = DefaultTopDownVerticalTravel)
                : base(functionId, displayAs, legends, genFunc, inverted, scale, double.NaN, double.NaN, travelMultiplier, displayUnits, linkingBehaviour, infiniteRotation, topDownVerticalTravel, DefaultSkew)
        {
            m_mappedControlRefPoints = mappedControlRefPoints;
            m_mappedFunctionValues = mappedFunctionValues;
            m_firstSectionConstantValue = firstSectionConstantValue;
            m_lastSectionConstantValue = lastSectionConstantValue;
        }


        protected override void CollatePrepareData()
        {
            // Runs before the knob's CollatePrepareData: the mapped-law object is created if
            // needed and filled first, then base.CollatePrepareData fills the real-valued fields.
            // The base keeps this object only if it is a RealPrepareEventArgs and replaces it
            // otherwise.
            MappedLawRealPrepareEventArgs mappedLawRealPrepareData = PrepareData as MappedLawRealPrepareEventArgs;
            if(mappedLawRealPrepareData == null)
            {
                mappedLawRealPrepareData = new MappedLawRealPrepareEventArgs();
                PrepareData = mappedLawRealPrepareData;
            }

            mappedLawRealPrepareData.MappedControlRefPoints = m_mappedControlRefPoints;
            mappedLawRealPrepareData.MappedFunctionValues = m_mappedFunctionValues;
            mappedLawRealPrepareData.FirstSectionConstantValue = m_firstSectionConstantValue;
            mappedLawRealPrepareData.LastSectionConstantValue = m_lastSectionConstantValue;

            base.CollatePrepareData();
        }
    }
}
