using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Maps absolute encoder positions in 0..maxInputValue to parameter values through a law built
    /// from the latest real-valued prepare.
    /// </summary>
    public class AbsEncoderPositionAssignerControl : TileInputAssignerControl, IHandlesTileDisconnect
    {
        private const int MinInputValue = 0;
        private readonly int m_maxInputValue;
        private readonly List<IDisplayer> m_displayers;
        private PrepareEventArgs m_lastPrepareValue;
        private static SeverityTraceSource s_trace = new SeverityTraceSource("AbsEncoderPositionAssignerControl", SourceLevels.Warning);
        private static readonly LedValueEventArgs s_rgbOnDisplayArgs = LedValueEventArgs.On;
        private readonly LedAssignerOutputHandler m_ledOutputHandler;
        private ILaw m_law;
        private int m_lastControlPosition;

        public AbsEncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput tileInput, int maxInputValue)
            : this(name, regularity, regular, index, tileInput, maxInputValue, null, bitmapDisplay: null, ledDisplay: null)
        {
        }


        /// <summary>
        /// Single displays are wrapped in one-element arrays so the overload that takes sequences
        /// does the work.
        /// </summary>
        public AbsEncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput tileInput, int maxInputValue, TileLed tileLed = null, IDisplaysLegendOrValue bitmapDisplay = null,
            IDisplayer ledDisplay = null) : this(name, regularity, regular, index, tileInput, maxInputValue, tileLed,  bitmapDisplay == null ? null : new []{bitmapDisplay},  ledDisplay == null ? null : new []{ledDisplay})
        {
        }

        public AbsEncoderPositionAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput tileInput, 
            int maxInputValue, TileLed tileLed = null, IEnumerable<IDisplaysLegendOrValue> bitmapDisplays = null, IEnumerable<IDisplayer> ledDisplays = null)
            : base(name, regularity, regular, index, tileInput)
        {
            m_maxInputValue = maxInputValue;

            if (tileLed != null)
            {
                m_ledOutputHandler = new LedAssignerOutputHandler(tileLed, LedAssignerOutputHandler.Flags.None);
            }

            // Null when no LED displays are given; the bitmap displayer is appended afterwards.
            m_displayers = ledDisplays?.ToList();

            if (bitmapDisplays != null)
            {
                m_displayers = m_displayers ?? new List<IDisplayer>();
                m_displayers.Add(new TileBitmapValueLegendDisplayer(bitmapDisplays, this));
            }

            // An empty list is turned back into null, so null is the one "no displayers" state the
            // other methods test.
            if (m_displayers?.Count == 0)
            {
                m_displayers = null;
            }
        }

        public override void Display(ValueEventArgs e)
        {
            if (m_displayers != null)
            {
                foreach (var displayer in m_displayers)
                {
                    displayer.RequestDisplayValue(e);
                }
            }
        }

        public void HandleTileDisconnect()
        {
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // The LED gets its own prepare: always valid input, and output invalid only when the
            // incoming input is invalid.
            PrepareEventArgs toSend = new PrepareEventArgs();
            toSend.InputValid = InputValidity.Valid;
            toSend.OutputValid = (e.InputValid == InputValidity.Invalid) ? OutputValidity.Invalid : OutputValidity.Valid;
            toSend.DisplayAs = DisplayAs.Normal;
            toSend.BaseColour = e.BaseColour;
            PrepareLed(toSend);
            // The LED is forced on at every prepare, whatever value is later displayed.
            DisplayOnLed(s_rgbOnDisplayArgs);

            // Stored only so HandleEvent can tell whether Prepare has run; a clone keeps later
            // changes to the caller's object out of it.
            if (!e.Equals(m_lastPrepareValue))
            {
                m_lastPrepareValue = (PrepareEventArgs)e.Clone();
            }

            if (e is RealPrepareEventArgs realPrepareEventArgs)
            {
                // Only real-valued prepares carry what LawBuilder needs; any other kind clears the
                // law, and encoder moves then send 0.
                m_law = LawBuilder.MakeMeALaw(realPrepareEventArgs, m_maxInputValue, 0, 0.25, false, null, null);
            }
            else
            {
                m_law = null;
            }

            if (m_displayers != null)
            {
                foreach (var displayer in m_displayers)
                {
                    displayer.RequestPrepare(e);
                }
            }
        }

        protected void PrepareLed(PrepareEventArgs e)
        {
            m_ledOutputHandler?.HandlePrepare(e);
        }

        protected void DisplayOnLed(ValueEventArgs e)
        {
            m_ledOutputHandler?.HandleDisplay(e);
        }

        public override void HandleEvent(int encoderAbsPos)
        {
            // The object cast makes this a reference null test and keeps any overloaded equality
            // operator out of it.
            if ((object)m_lastPrepareValue == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, "HandleEvent: Prepare never called for {0}", Id);
            }

            // Both ends are inclusive; out-of-range positions are logged and dropped, sending
            // nothing.
            if (encoderAbsPos <= m_maxInputValue && encoderAbsPos >= MinInputValue)
            {
                m_lastControlPosition = encoderAbsPos;
                Send(new RealValueEventArgs(EncoderPosToFunctionValue(m_lastControlPosition)));
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "HandleEvent: input {0} out of range for {1}", encoderAbsPos, Id);
            }
        }

        private double EncoderPosToFunctionValue(double encoderPos)
        {
            double result;

            if (m_law != null)
            {
                result = m_law.ControlToFunction(encoderPos);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, "EncoderPosToFunctionValue called but law is null");
                // With no law, 0 is sent rather than nothing, so listeners still see an event.
                result = 0;
            }
            return result;
        }
    }
}
