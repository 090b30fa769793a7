namespace PRIRORA.ControlRoomCore.AssignerConfig.Uf1
{
    using AssignerLib;
    using ControlRoomCore.Constants;
    using ControlRoomCore.Daw;
    using NetworkTypes;
    using System;
    using UtilsLib;

    /// <summary>
    /// This handles the initialisation of the currently selected DAW channel range (1-8, 9-16 etc).
    /// It owns two controls that receive Daw assigner display changes for the DAW channel range and the layer option.
    /// The DAW bank ID(s) depend on the number of channels per bank being 8,16,24 or 32.
    /// The 1-8-range will use BankUp and BankDown, 9-16-range will use BankUpX2,BankDownX2 etc.
    /// </summary>
    public class ChanRangeAndBankingIdsManager
    {
        private readonly int m_firstPortOfDaw;
        private FaderSelDawChanRange m_currentChanRange;
        private LayerOption m_currentLayerOption;
        private bool m_layerOptionUsesSingleBankCommand;

        public event EventHandler ChannelRangeChanged;
        public event EventHandler BankUpAndDownIdsChanged;

        /// <summary>
        /// Sets up a function to monitor the DAW's channel range.
        /// And also register for receiving feedback as to bank up and bank down IDs to use.
        /// </summary>
        /// <param name="prefix">For function unique naming.</param>
        /// <param name="daw">The DAW number.</param>
        public ChanRangeAndBankingIdsManager(string prefix, int daw)
        {
            // Bank commands go to the DAW's first virtual MIDI port, whatever the current range.
            m_firstPortOfDaw = LayerToVirtualMidiPortMapper.GetFirstVirtualMidiPortForDaw(daw);

            var chanRangeCtrl = new EventAssignerControl(prefix + ".FaderSelRangeCtrl", AssignerRegularity.Daw, daw, 0);
            chanRangeCtrl.DisplayChanged += FaderSelRangeCtrlOnDisplayChanged;

            var layerCtrl = new EventAssignerControl(prefix + ".LayerOptionCtrl", AssignerRegularity.Daw, daw, 0);
            layerCtrl.DisplayChanged += LayerOptionCtrlOnDisplayChanged;
        }

        /// <summary>
        /// Returns the min and max DAW channel to send to the DAW for the given hardware selection bank (block of 8 channels).
        /// It also includes the DAW session offset.
        /// </summary>
        /// <param name="daw">The DAW number.</param>
        /// <param name="min">The returned min output DAW channel</param>
        /// <param name="max">The returned max output DAW channel</param>
        public void GetMinAndMaxChanRange(int daw, out int min, out int max)
        {
            // Each DAW session owns NumMidiPortsPerDaw blocks of 8 channels; e.g. with 4 ports per
            // DAW, DAW 2 starts at offset 32, so min is 33 and range 9-16 gives max 48.
            int dawSessionChannelOffset = (daw - 1) * ControlRoomConstants.NumMidiPortsPerDaw * 8;
            min = dawSessionChannelOffset + 1;
            max = GetMaxChannelForDawChanRange(m_currentChanRange) + dawSessionChannelOffset;
        }

        public void GetBankUpAndDownFunctionIds(out FunctionId bankUpId, out FunctionId bankDownId)
        {
            // Layer options that bank in single steps always use the 1-8 commands, whatever the
            // selected range.
            var dawChanRange = m_layerOptionUsesSingleBankCommand ? FaderSelDawChanRange.OneToEight : m_currentChanRange;
            bankUpId = new FunctionId(GetBankFuncNameForDawChanRange(dawChanRange, true), AssignerRegularity.Port, m_firstPortOfDaw, 0);
            bankDownId = new FunctionId(GetBankFuncNameForDawChanRange(dawChanRange, false), AssignerRegularity.Port, m_firstPortOfDaw, 0);
        }

        /// <summary>
        /// This monitors the daw's layer option.
        /// When the layer option changes whether the 1-8 bank commands are used, the bank up and down IDs change.
        /// </summary>
        private void LayerOptionCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<LayerOption> newLayerOption)
            {
                // Repeated values are ignored, and the IDs event is raised only when the
                // single-bank rule actually flips, not on every layer option change.
                if (m_currentLayerOption != newLayerOption.EnumValue)
                {
                    m_currentLayerOption = newLayerOption.EnumValue;
                    var usesSingleBankCmd = LayerOptionUsesSingleBankCmd(m_currentLayerOption);
                    // Several layer options map to the same rule, so a change of option alone may
                    // leave the bank IDs unchanged.
                    if (usesSingleBankCmd != m_layerOptionUsesSingleBankCommand)
                    {
                        m_layerOptionUsesSingleBankCommand = usesSingleBankCmd;
                        RaiseBankUpAndDownIdsChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// This monitors the daw's faderSelRange variable.
        /// A change of range changes the max DAW channel and, unless the layer option uses the 1-8 bank commands,
        /// the bank up and down IDs.
        /// </summary>
        private void FaderSelRangeCtrlOnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<FaderSelDawChanRange> range)
            {
                if (m_currentChanRange != range.EnumValue)
                {
                    m_currentChanRange = range.EnumValue;
                    // The range event always fires on a range change, because the max channel
                    // depends on the range even when the bank IDs do not.
                    RaiseChannelRangeChangedEvent();
                    // While single-bank commands are in force the IDs are fixed to 1-8, so a range
                    // change leaves them unchanged.
                    if (!m_layerOptionUsesSingleBankCommand)
                    {
                        RaiseBankUpAndDownIdsChangedEvent();
                    }
                }
            }
        }

        private void RaiseChannelRangeChangedEvent()
        {
            ChannelRangeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseBankUpAndDownIdsChangedEvent()
        {
            BankUpAndDownIdsChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool LayerOptionUsesSingleBankCmd(LayerOption layerOption)
        {
            // Layer options that use the 1-8 range bank up and down ids.
            return
                (layerOption == LayerOption.OneToEight) ||
                (layerOption == LayerOption.Faders) ||
                (layerOption == LayerOption.PluginFaders) ||
                (layerOption == LayerOption.FlexMaster);
        }

        private int GetMaxChannelForDawChanRange(FaderSelDawChanRange range)
        {
            switch (range)
            {
            case FaderSelDawChanRange.OneToEight:
                return 8;
            case FaderSelDawChanRange.NineToSixteen:
                return 16;
            case FaderSelDawChanRange.SeventeenToTwentyFour:
                return 24;
            case FaderSelDawChanRange.TwentyFiveToThirtyTwo:
                return 32;
            }
            // Unknown ranges fall back to 8 channels after asserting, so release builds keep
            // working with the smallest range.
            PriroraAssert.Fail("Unknown range " + range.ToString());
            return 8;
        }

        private string GetBankFuncNameForDawChanRange(FaderSelDawChanRange range, bool bankUp)
        {
            switch (range)
            {
            case FaderSelDawChanRange.OneToEight:
            // Unknown ranges share the 1-8 names here without asserting.
            default:
                return bankUp ? "BankUp" : "BankDown";
            case FaderSelDawChanRange.NineToSixteen:
                return bankUp ? "BankUpX2" : "BankDownX2";
            case FaderSelDawChanRange.SeventeenToTwentyFour:
                return bankUp ? "BankUpX3" : "BankDownX3";
            case FaderSelDawChanRange.TwentyFiveToThirtyTwo:
                return bankUp ? "BankUpX4" : "BankDownX4";
            }
        }
    }
}
