using System.Collections.Generic;
using System;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControlAssigner.DawAssignerFunctions
{
    /// <summary>
    /// A DAW fader in dB: moves of the surface fader go to the DAW, with the touch, and the DAW's
    /// fader position is shown while nobody touches the surface fader.
    /// </summary>
    public class FaderDawAssignerFunction : DawAssignerFunction
    {
        /// <summary>
        /// The range of the DAW fader laws: from the lowest gain they give a fader position for,
        /// below which the fader is off, to their +12 dB top.
        /// </summary>
        public const double MinDb = -84.0;
        public const double MaxDb = 12.0;
        /// <summary>
        /// The gain the fader laws take for a fader that is off.
        /// </summary>
        private const double FaderOffDb = -10000.0;

        private readonly DawControlMessage m_gainMessage;
        private readonly DawControlMessage m_touchMessage;

        public FaderDawAssignerFunction(FunctionId functionId, IReadOnlyList<string> legends, DawControlMessage gainMessage, DawControlMessage touchMessage,
                                        bool showWithoutTally = false, bool showIfTallyUnknown = false)
            : base(functionId, DisplayAs.DisplayAsGain, legends, new RealValueEventArgs(MinDb), new[] { gainMessage }, showWithoutTally, showIfTallyUnknown)
        {
            m_gainMessage = gainMessage;
            m_touchMessage = touchMessage;
        }

        protected internal override void Input(ValueEventArgs e)
        {
            switch (e)
            {
                case TouchValueEventArgs _:
                    SendToDaw(m_touchMessage, new BoolDawControlValue(Touched));
                    break;

                case RealValueEventArgs gain:
                    double db = gain.RealValue <= MinDb ? FaderOffDb : Math.Min(gain.RealValue, MaxDb);
                    bool? tallyExpected = SendToDaw(m_gainMessage, new DoubleDawControlValue(db), null, out DawControlValue valueForTally);
                    if (ShouldShowSentValue(tallyExpected))
                    {
                        SendToDisplays(ToDisplayedGain((valueForTally as DoubleDawControlValue)?.Value ?? db));
                    }
                    break;
            }
        }

        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            // The surface fader is not moved under a hand that holds it.
            if (valueToProcess is DoubleDawControlValue gain && !Touched)
            {
                SendToDisplays(ToDisplayedGain(gain.Value));
            }
        }

        private static RealValueEventArgs ToDisplayedGain(double db)
        {
            return new RealValueEventArgs(Math.Max(MinDb, Math.Min(MaxDb, db)));
        }

        protected override void CollatePrepareData()
        {
            PrepareData ??= new RealPrepareEventArgs();
            var data = (RealPrepareEventArgs)PrepareData;
            data.TravelMin = MinDb;
            data.TravelMax = MaxDb;
            data.ScaledMin = MinDb;
            data.ScaledMax = MaxDb;
            base.CollatePrepareData();
        }
    }
}
