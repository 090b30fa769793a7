/*
 * Gives access to DSP coefficient objects by item number and index, and adds a terminal command
 * that sends one typed value to one coefficient. The abstract base lets callers that hold a plain
 * DspItemNumber fetch coefficients without knowing the enum type. The generic class casts that
 * number to TCoeff and asks a DspCoefficientStore for the coefficient of the requested kind. The
 * send command checks the number, then the index, and uses the item's send message code to choose
 * bool, linear gain or selection parsing. A derived class must assign m_coefficientStore before
 * any getter or the command runs.
 */
using PRIRORA.CmdInterp;
using PRIRORA.IxmeZo.DspCoefficients;
using PRIRORA.IxmeZo.DspMessages;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.IxmeZo.DspManagement
{
    /// <summary>
    /// Non-generic face of the manager: every getter takes the base DspItemNumber, so code that
    /// never sees TCoeff can still fetch coefficients.
    /// </summary>
    public abstract class DspCoefficientManager
    {
        abstract public BoolDspCoefficient GetBoolDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex);
        abstract public IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices);
        abstract public LinearGainDspCoefficient GetLinearGainDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex);
        abstract public IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices);
        abstract public SelectionDspCoefficient GetSelectionDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex);
        abstract public IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices);
    }

    /// <summary>
    /// TCoeff is the item number class built on TCoeffEnum. Each public override casts its
    /// DspItemNumber argument to TCoeff, so an item number of another class throws
    /// InvalidCastException.
    /// </summary>
    public class DspCoefficientManager<TCoeff, TCoeffEnum> : DspCoefficientManager where TCoeff : DspItemNumber<TCoeffEnum> where TCoeffEnum : Enum
    {
        /// <summary>
        /// Null here and never set in this class; every lookup and the SendCoefficient command go
        /// through it.
        /// </summary>
        protected DspCoefficientStore m_coefficientStore = null;

        /// <summary>
        /// The terminal command is registered here, during construction, before any derived
        /// constructor can assign the store.
        /// </summary>
        protected DspCoefficientManager(string unitName, int? unitNumber = null)
        {
            AddTerminalCommands(unitName, unitNumber);
        }

        private void AddTerminalCommands(string unitName, int? unitNumber)
        {
            // FindOrAddLevel lets managers with the same unit name share one level. Example:
            // unitName "Mixer" gives the level "MixerDsp"; with unitNumber 2 the command is placed
            // one level deeper, under "Unit2".
            CmdLevel commandsLevel = Singleton<Interp>.Instance.FindOrAddLevel(unitName + "Dsp", "Commands for talking to the " + unitName + "'s DSP");
            // Without a unit number the command is added directly to the "...Dsp" level.
            if (unitNumber != null)
            {
                CmdLevel unitLevel = new CmdLevel($"Unit{unitNumber}", $"Commands for unit {unitNumber}'s DSP");
                commandsLevel.AddCmd(unitLevel);
                commandsLevel = unitLevel;
            }
            // All three arguments are mandatory; CoeffVal is parsed later, as the type that the
            // chosen coefficient kind sends.
            commandsLevel.AddCmd(
                new Cmd(
                    "SendCoefficient",
                    "Send a coefficient value to the DSP",
                    SendCoeffCmd,
                    new MandatoryArgument("CoeffNo", "The coefficient number"),
                    new MandatoryArgument("CoeffIdx", "The coefficient index"),
                    new MandatoryArgument("CoeffVal", "The coefficient value")));
        }

        /// <summary>
        /// Each rejection prints a message and returns without sending anything; only a valid
        /// number with a valid index reaches the switch.
        /// </summary>
        private void SendCoeffCmd(UserArgumentValues args)
        {
            args.GetEnumValueForArgument<TCoeffEnum>("CoeffNo", out TCoeffEnum coeffNo);
            // The number is checked before TCoeff is built because the DspItemNumber constructor
            // throws ArgumentException for numbers in s_invalidItemNumbers.
            if (!DspItemNumber<TCoeffEnum>.IsValidItemNumber(coeffNo))
            {
                Console.WriteLine($"Invalid coefficient number {coeffNo}");
                return;
            }

            // Activator needs TCoeff to have a public constructor taking a single TCoeffEnum
            // argument.
            TCoeff coefficientNumber = (TCoeff)Activator.CreateInstance(typeof(TCoeff), coeffNo);
            args.GetUshortValueForArgument("CoeffIdx", out UInt16 coefficientIndex);
            // Example: if the item's valid indices are {0, 1, 2} and CoeffIdx is 5, the command
            // prints the valid set, space separated, and stops.
            if (!coefficientNumber.IsIndexValid(coefficientIndex))
            {
                Console.WriteLine($"Invalid coefficient index {coefficientIndex} try one of [{coefficientNumber.ValidIndices().AsString(false, false, " ")}]");
                return;
            }

            // An item number with no configured send code yields NONE and falls to the default
            // branch.
            switch (coefficientNumber.GetSendMessageCode())
            {
                // Each case reads CoeffVal with the parser for that kind: bool here, double for
                // linear gain, 16-bit value for selection.
                case DspMessageCodes.COEFFICIENT_UPDATE_BOOL:
                    args.GetBoolValueForArgument("CoeffVal", out bool bVal);
                    Console.WriteLine($"Sending {bVal} to {coeffNo} index {coefficientIndex}");
                    GetBoolDspCoefficient(coefficientNumber, coefficientIndex).SendCoefficient(bVal);
                    break;
                case DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN:
                    args.GetDoubleValueForArgument("CoeffVal", out double dVal);
                    Console.WriteLine($"Sending {dVal} to {coeffNo} index {coefficientIndex}");
                    GetLinearGainDspCoefficient(coefficientNumber, coefficientIndex).SendCoefficient(dVal);
                    break;
                case DspMessageCodes.COEFFICIENT_UPDATE_SELECTION:
                    args.GetUshortValueForArgument("CoeffVal", out UInt16 sVal);
                    Console.WriteLine($"Sending {sVal} to {coeffNo} index {coefficientIndex}");
                    GetSelectionDspCoefficient(coefficientNumber, coefficientIndex).SendCoefficient(sVal);
                    break;
                default:
                    Console.WriteLine($"Message code type {coefficientNumber.GetSendMessageCode()} for {coeffNo} unsupported by this command.");
                    break;
            }
        }

        /// <summary>
        /// Asks the store using ItemNumberShort and the index. The store returns the cached
        /// coefficient for that pair or creates one of the given type, so repeated calls share one
        /// object.
        /// </summary>
        private BoolDspCoefficient GetBoolDspCoefficient(TCoeff coefficientNumber, UInt16 coefficientIndex)
        {
            return (BoolDspCoefficient)(m_coefficientStore.GetCoefficient(typeof(BoolDspCoefficient), coefficientNumber.ItemNumberShort, coefficientIndex));
        }

        public override BoolDspCoefficient GetBoolDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex)
        {
            return GetBoolDspCoefficient((TCoeff)coefficientNumber, coefficientIndex);
        }

        /// <summary>
        /// Results keep the input order; a duplicate index yields the same instance twice, and an
        /// empty index list yields an empty list.
        /// </summary>
        private IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(TCoeff coefficientNumber, IReadOnlyList<UInt16> coefficientIndices)
        {
            List<BoolDspCoefficient> boolDspCoefficients = new List<BoolDspCoefficient>(coefficientIndices.Count);
            foreach (UInt16 coefficientIndex in coefficientIndices)
            {
                boolDspCoefficients.Add(GetBoolDspCoefficient(coefficientNumber, coefficientIndex));
            }
            return boolDspCoefficients;
        }

        public override IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices)
        {
            return GetBoolDspCoefficients((TCoeff)coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Same lookup as the bool version, asking the store for a LinearGainDspCoefficient.
        /// </summary>
        private LinearGainDspCoefficient GetLinearGainDspCoefficient(TCoeff coefficientNumber, UInt16 coefficientIndex)
        {
            return (LinearGainDspCoefficient)(m_coefficientStore.GetCoefficient(typeof(LinearGainDspCoefficient), coefficientNumber.ItemNumberShort, coefficientIndex));
        }

        public override LinearGainDspCoefficient GetLinearGainDspCoefficient(DspItemNumber coefficientNumber, ushort coefficientIndex)
        {
            return GetLinearGainDspCoefficient((TCoeff)coefficientNumber, coefficientIndex);
        }

        /// <summary>
        /// One store lookup per index, in input order.
        /// </summary>
        private IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(TCoeff coefficientNumber, IReadOnlyList<UInt16> coefficientIndices)
        {
            List<LinearGainDspCoefficient> linearGainDspCoefficients = new List<LinearGainDspCoefficient>(coefficientIndices.Count);
            foreach (UInt16 coefficientIndex in coefficientIndices)
            {
                linearGainDspCoefficients.Add(GetLinearGainDspCoefficient(coefficientNumber, coefficientIndex));
            }
            return linearGainDspCoefficients;
        }

        public override IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            return GetLinearGainDspCoefficients((TCoeff)coefficientNumber, coefficientIndices);
        }

        /// <summary>
        /// Same lookup as the bool version, asking the store for a SelectionDspCoefficient.
        /// </summary>
        private SelectionDspCoefficient GetSelectionDspCoefficient(TCoeff coefficientNumber, ushort coefficientIndex)
        {
            return (SelectionDspCoefficient)(m_coefficientStore.GetCoefficient(typeof(SelectionDspCoefficient), coefficientNumber.ItemNumberShort, coefficientIndex));
        }

        public override SelectionDspCoefficient GetSelectionDspCoefficient(DspItemNumber coefficientNumber, ushort coefficientIndex)
        {
            return GetSelectionDspCoefficient((TCoeff)coefficientNumber, coefficientIndex);
        }

        /// <summary>
        /// One store lookup per index, in input order.
        /// </summary>
        private IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(TCoeff coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            List<SelectionDspCoefficient> selectionDspCoefficients = new List<SelectionDspCoefficient>(coefficientIndices.Count);
            foreach (UInt16 coefficientIndex in coefficientIndices)
            {
                selectionDspCoefficients.Add(GetSelectionDspCoefficient(coefficientNumber, coefficientIndex));
            }
            return selectionDspCoefficients;
        }

        public override IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
        {
            return GetSelectionDspCoefficients((TCoeff)coefficientNumber, coefficientIndices);
        }
    }
}
