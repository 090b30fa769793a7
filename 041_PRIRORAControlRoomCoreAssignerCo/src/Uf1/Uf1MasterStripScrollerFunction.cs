/*
 * A master strip selection function driven by a scroll control. It keeps a current regular inside
 * a fixed minimum and maximum, and after each change it passes the selection and a strip number
 * counted from one to the base class.
 */
namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    using AssignerLib;
    using UtilsLib;
    using NetworkTypes;

    public class Uf1MasterStripScrollerFunction : Uf1MasterStripSelectionAssignerFunction
    {
        private int m_scrollRegular;

        public Uf1MasterStripScrollerFunction(string name, int dawNumber, string[] legends, int minimumRegular, int maximumRegular, int maxDisplayStripNum, AssignerRegularity outputRegularity)
            : base(name, dawNumber, outputRegularity, maxDisplayStripNum, legends)
        {
            // The minimum must not exceed the maximum, and both bounds must lie within the range
            // of the output regularity.
            PriroraAssert.Assert(minimumRegular <= maximumRegular, "Minimum regular should be less than the maximum for Uf1MasterStripScroller.");
            PriroraAssert.Assert(minimumRegular >= outputRegularity.Min() && minimumRegular <= outputRegularity.Max(), "Minimum regular should be in range of the regulars for the provided regularity in Uf1MasterStripScroller.");
            PriroraAssert.Assert(maximumRegular >= outputRegularity.Min() && maximumRegular <= outputRegularity.Max(), "Maximum regular should be in range of the regulars for the provided regularity in Uf1MasterStripScroller.");

            MinRegular = minimumRegular;
            MaxRegular = maximumRegular;
            
            // Starts at the minimum and pushes that selection out at once, so the displays start
            // at strip 1.
            m_scrollRegular = MinRegular;
            UpdateRegular(m_scrollRegular);
        }
        
        protected internal override void Input(ValueEventArgs e)
        {
            if (e is ScrollValueEventArgs scrollValueEventArgs)
            {
                // Scrolling is relative: the scroll amount is added to the current regular and
                // then clamped.
                UpdateRegular(m_scrollRegular + scrollValueEventArgs.ScrollValue);
            }
        }

        /// <summary>
        /// Clamps to the range, then reports the strip number counted from the minimum. For
        /// example, with Min 3 and Max 10 and the current regular at 9, a scroll of +4 gives 13,
        /// which is clamped to 10, so the strip number is 10 - 3 + 1 = 8.
        /// </summary>
        public void UpdateRegular(int newRegular)
        {
            if (newRegular > MaxRegular)
            {
                newRegular = MaxRegular;
            }
            else if (newRegular < MinRegular)
            {
                newRegular = MinRegular;
            }

            m_scrollRegular = newRegular;

            UpdateSelectionAndStripNumber(m_scrollRegular, m_scrollRegular - MinRegular + 1);
        }

        protected override void CollatePrepareData()
        {
            // Replaces the prepare data with scroll prepare data unless it is already of that
            // type, before the base class collates it.
            if (!(PrepareData is ScrollPrepareEventArgs))
            {
                PrepareData = new ScrollPrepareEventArgs();
            }

            base.CollatePrepareData();
        }
    }
}
