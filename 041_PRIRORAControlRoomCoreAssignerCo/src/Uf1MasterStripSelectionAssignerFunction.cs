/*
 * Base for functions that hold the selected master strip channel of one DAW, limited to a
 * MinRegular..MaxRegular window set by SetMinMaxRegulars. UpdateSelectionAndStripNumber sends the
 * regular, tagged with the output regularity, as this function's value. Alongside it, the method
 * sends a 1-based strip number through a companion read-only int function. LastSelectedRegular
 * reads the regular back from the last displayed value. The read and the update share one lock.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ControlRoomCore.AssignerConfig
{
    using PRIRORA.AssignerLib;

    namespace Uf1
    {
        public abstract class Uf1MasterStripSelectionAssignerFunction : RegularityRegularAssignerFunction
        {
            private readonly AssignerRegularity m_regularity;
            private readonly ReadonlyIntAssignerFunction m_currentSelectedStripNumberFunction;
            /// <summary>
            /// This is the upper bound for strip numbers sent to the companion function. Larger
            /// numbers are dropped, but the regular is still sent.
            /// </summary>
            private readonly int m_maxDisplayStripNumber;
            private readonly object m_lock = new object();
            
            protected Uf1MasterStripSelectionAssignerFunction(string name, int dawRegular, AssignerRegularity outputRegularity, int maxDisplayStripNum, string[] legends = null)
                : base(name, AssignerRegularity.MasterStripChannel, dawRegular, 0, RegularityRegularValueEventArgs.NotSet, LedColourType.Dark, legends)
            {
                m_regularity = outputRegularity;
                m_maxDisplayStripNumber = maxDisplayStripNum;
                m_currentSelectedStripNumberFunction = new ReadonlyIntAssignerFunction("CurrentlySelected" + name, AssignerRegularity.MasterStripChannel, dawRegular);
            }

            public int LastSelectedRegular {
                get
                {
                    lock(m_lock)
                    {
                        // Returns 0 when nothing has been displayed yet or the displayed value is
                        // of another type.
                        return (LastDisplayedValue as RegularityRegularValueEventArgs)?.Regular ?? 0;
                    }
                }
            }
            public int MinRegular { get; protected set; }
            public int MaxRegular { get; protected set;  }

            /// <summary>
            /// Setting the window also resets the selection to its first channel. If min is greater
            /// than max, the update is rejected and nothing is sent.
            /// </summary>
            public void SetMinMaxRegulars(int min, int max)
            {
                MinRegular = min;
                MaxRegular = max;
                UpdateSelectionAndStripNumber(MinRegular, null);
            }
            private int GetStripNumberForDisplay(int regular)
            {
                // For example, with MinRegular 17, regular 20 gives strip number 4.
                return regular - MinRegular + 1;
            }

            public void UpdateSelectionAndStripNumber(int newRegular, int? newStripNumber = null)
            {
                lock(m_lock)
                {
                    // An out-of-range regular sends neither the value nor a strip number.
                    if (newRegular < MinRegular || newRegular > MaxRegular)
                    {
                        return;
                    }
                    SendValue(new RegularityRegularValueEventArgs(m_regularity, newRegular));
                    if (newStripNumber == null)
                    {
                        newStripNumber = GetStripNumberForDisplay(newRegular);
                    }
                    // For example, with window 17..32 and a display maximum of 8, selecting 30
                    // gives strip 14. Only the regular is sent in that case.
                    if (newStripNumber >= 1 && newStripNumber <= m_maxDisplayStripNumber)
                    {
                        m_currentSelectedStripNumberFunction.SendValue((int)newStripNumber);
                    }
                }
            }
        }
    }
}
