/*
 * Hands out DSP coefficient objects and lets a terminal user send coefficient values by hand. The
 * non-generic base exposes lookups by DspItemNumber. The generic subclass casts that number to its
 * own TCoeff and asks a shared DspCoefficientStore, which creates each coefficient once per number
 * and index and caches it. Constructing a manager registers a SendCoefficient terminal command;
 * its handler validates the number and index, then picks the value type from the item's send
 * message code. The store subscribes to the connection and, each time the DSP becomes connected
 * and ready, replays the last value of every coefficient it has cached.
 */
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.SimpleControlProtocol.Connection;
using PRIRORA.SimpleControlProtocol.DspCoefficients;
using PRIRORA.SimpleControlProtocol.DspMessages;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.SimpleControlProtocol.DspManagement
{
   /// <summary>
   /// Lets callers fetch coefficients without knowing the generic enum type. Each list overload
   /// returns one coefficient per requested index, in the same order as the indices.
   /// </summary>
   public abstract class DspCoefficientManager
   {
      public abstract BoolDspCoefficient GetBoolDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex);
      public abstract IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices);

      public abstract LinearGainDspCoefficient GetLinearGainDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex);
      public abstract IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices);

      public abstract SelectionDspCoefficient GetSelectionDspCoefficient(DspItemNumber coefficientNumber, UInt16 coefficientIndex);
      public abstract IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<UInt16> coefficientIndices);
   }

   /// <summary>
   /// Binds the lookups to one enum of coefficient numbers. The public overrides cast the incoming
   /// DspItemNumber to TCoeff, so passing a number of another item type throws
   /// InvalidCastException.
   /// </summary>
   public class DspCoefficientManager<TCoeff, TCoeffEnum> : DspCoefficientManager
      where TCoeff : DspItemNumber<TCoeffEnum>
      where TCoeffEnum : struct, Enum
   {
      #region Data
      /// <summary>
      /// Every lookup reads through this store, so it must be set before any Get call or
      /// SendCoefficient command runs, or a NullReferenceException follows.
      /// </summary>
      protected DspCoefficientStore m_coefficientStore;
      #endregion

      /// <summary>
      /// The constructor is protected, so only derived managers can build one. The terminal command
      /// is registered here, before the store is necessarily set.
      /// </summary>
      protected DspCoefficientManager(String unitName, Int32? unitNumber = null)
      {
         AddTerminalCommands(unitName, unitNumber);
      }

      void AddTerminalCommands(String unitName, Int32? unitNumber)
      {
         var interp = Singleton<Interp>.Instance;
         // Reuses the level if one with this name already exists; for unitName "Amp" the level is
         // "AmpDsp".
         CmdLevel dspLevel = interp.FindOrAddLevel($"{unitName}Dsp", $"Commands for talking to the {unitName}'s DSP");
         // With unitNumber 2, a child level "Unit2" is added under "AmpDsp" and the command goes
         // there, so each unit gets its own SendCoefficient.
         if (unitNumber.HasValue)
         {
            CmdLevel unitLevel = new CmdLevel($"Unit{unitNumber}", $"Commands for unit {unitNumber}'s DSP");
            dspLevel.AddCmd(unitLevel);
            dspLevel = unitLevel;
         }

         dspLevel.AddCmd(
             new Cmd("SendCoefficient", "Send a coefficient value to the DSP", SendCoeffCmd,
                 new MandatoryArgument("CoeffNo", "The coefficient number"),
                 new MandatoryArgument("CoeffIdx", "The coefficient index"),
                 new MandatoryArgument("CoeffVal", "The coefficient value")
                 ));
      }

      /// <summary>
      /// Handles the SendCoefficient command. A bad number or index is reported on the console and
      /// nothing is sent; otherwise CoeffVal is read in the type that the item's message code calls
      /// for.
      /// </summary>
      private void SendCoeffCmd(UserArgumentValues args)
      {
         args.GetEnumValueForArgument("CoeffNo", out TCoeffEnum number);
         if (!DspItemNumber<TCoeffEnum>.IsValidItemNumber(number))
         {
            Console.WriteLine($"Invalid coefficient number {number}");
            return;
         }

         // Builds the TCoeff through a constructor that takes the enum value, so TCoeff needs a
         // public constructor of that shape or CreateInstance throws.
         var item = (TCoeff)Activator.CreateInstance(typeof(TCoeff), number);
         args.GetUshortValueForArgument("CoeffIdx", out UInt16 index);
         if (!item.IsIndexValid(index))
         {
            // Lists the indices the item accepts, so the user can retry with a valid one.
            Console.WriteLine($"Invalid coefficient index {index} try one of [{item.ValidIndices().AsString(false, false)}]");
            return;
         }

         // The message code alone decides how CoeffVal is parsed: as a bool, as a double for
         // linear gain, or as a UInt16 for selection.
         switch (item.GetSendMessageCode())
         {
            case DspMessageCodes.COEFFICIENT_UPDATE_BOOL:
               args.GetBoolValueForArgument("CoeffVal", out bool boolVal);
               Console.WriteLine($"Sending {boolVal} to {number} index {index}");
               GetBoolDspCoefficient(item, index).SendCoefficient(boolVal);
               break;
            case DspMessageCodes.COEFFICIENT_UPDATE_LINEAR_GAIN:
               args.GetDoubleValueForArgument("CoeffVal", out double doubleVal);
               Console.WriteLine($"Sending {doubleVal} to {number} index {index}");
               GetLinearGainDspCoefficient(item, index).SendCoefficient(doubleVal);
               break;
            case DspMessageCodes.COEFFICIENT_UPDATE_SELECTION:
               args.GetUshortValueForArgument("CoeffVal", out UInt16 ushortVal);
               Console.WriteLine($"Sending {ushortVal} to {number} index {index}");
               GetSelectionDspCoefficient(item, index).SendCoefficient(ushortVal);
               break;
            // Other message codes, such as integer or ramping gain updates, are reported and
            // nothing is sent.
            default:
               Console.WriteLine($"Message code type {item.GetSendMessageCode()} for {number} unsupported by this command.");
               break;
         }
      }

      /// <summary>
      /// The store key is the item's short number plus the index; the requested type only matters
      /// the first time that key is seen.
      /// </summary>
      private BoolDspCoefficient GetBoolDspCoefficient(TCoeff coefficientNumber, UInt16 coefficientIndex)
      {
         return (BoolDspCoefficient)m_coefficientStore.GetCoefficient(typeof(BoolDspCoefficient), coefficientNumber.ItemNumberShort, coefficientIndex);
      }

      public override BoolDspCoefficient GetBoolDspCoefficient(DspItemNumber coefficientNumber, ushort coefficientIndex)
      {
         return GetBoolDspCoefficient((TCoeff)coefficientNumber, coefficientIndex);
      }

      /// <summary>
      /// Fetches each index in turn; an empty index list gives an empty list.
      /// </summary>
      private IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(TCoeff coefficientNumber, IReadOnlyList<UInt16> coefficientIndices)
      {
         var dspCoeffs = new List<BoolDspCoefficient>(coefficientIndices.Count);
         foreach (var index in coefficientIndices)
         {
            dspCoeffs.Add(GetBoolDspCoefficient(coefficientNumber, index));
         }
         return dspCoeffs;
      }

      public override IReadOnlyList<BoolDspCoefficient> GetBoolDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
      {
         return GetBoolDspCoefficients((TCoeff)coefficientNumber, coefficientIndices);
      }

      private LinearGainDspCoefficient GetLinearGainDspCoefficient(TCoeff coefficientNumber, UInt16 coefficientIndex)
      {
         return (LinearGainDspCoefficient)m_coefficientStore.GetCoefficient(typeof(LinearGainDspCoefficient), coefficientNumber.ItemNumberShort, coefficientIndex);
      }
      public override LinearGainDspCoefficient GetLinearGainDspCoefficient(DspItemNumber coefficientNumber, ushort coefficientIndex)
      {
         return GetLinearGainDspCoefficient((TCoeff)coefficientNumber, coefficientIndex);
      }

      private IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(TCoeff coefficientNumber, IReadOnlyList<UInt16> coefficientIndices)
      {
         var dspCoeffs = new List<LinearGainDspCoefficient>(coefficientIndices.Count);
         foreach (var index in coefficientIndices)
         {
            dspCoeffs.Add(GetLinearGainDspCoefficient(coefficientNumber, index));
         }
         return dspCoeffs;
      }

      public override IReadOnlyList<LinearGainDspCoefficient> GetLinearGainDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
      {
         return GetLinearGainDspCoefficients((TCoeff)coefficientNumber, coefficientIndices);
      }

      private SelectionDspCoefficient GetSelectionDspCoefficient(TCoeff coefficientNumber, UInt16 coefficientIndex)
      {
         return (SelectionDspCoefficient)m_coefficientStore.GetCoefficient(typeof(SelectionDspCoefficient), coefficientNumber.ItemNumberShort, coefficientIndex);
      }
      public override SelectionDspCoefficient GetSelectionDspCoefficient(DspItemNumber coefficientNumber, ushort coefficientIndex)
      {
         return GetSelectionDspCoefficient((TCoeff)coefficientNumber, coefficientIndex);
      }

      private IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(TCoeff coefficientNumber, IReadOnlyList<UInt16> coefficientIndices)
      {
         var dspCoeffs = new List<SelectionDspCoefficient>(coefficientIndices.Count);
         foreach (var index in coefficientIndices)
         {
            dspCoeffs.Add(GetSelectionDspCoefficient(coefficientNumber, index));
         }
         return dspCoeffs;
      }

      public override IReadOnlyList<SelectionDspCoefficient> GetSelectionDspCoefficients(DspItemNumber coefficientNumber, IReadOnlyList<ushort> coefficientIndices)
      {
         return GetSelectionDspCoefficients((TCoeff)coefficientNumber, coefficientIndices);
      }
   }

   /// <summary>
   /// Owns one coefficient object per (number, index) pair for a connection. The objects are shared
   /// by every caller of this store and are replayed on reconnect.
   /// </summary>
   public class DspCoefficientStore
   {
      #region Private Data
      private readonly DspConnection m_dspConnection;
      /// <summary>
      /// Guarded by locking the dictionary itself; GetCoefficient and the resend snapshot both take
      /// this lock.
      /// </summary>
      private readonly Dictionary<CoefficientIdentity, DspCoefficient> m_coefficients = new Dictionary<CoefficientIdentity, DspCoefficient>();
      private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DspCoefficientStore", SourceLevels.Information);
      #endregion

      #region Constructor
      public DspCoefficientStore(DspConnection dspConnection)
      {
         m_dspConnection = dspConnection;
         // The handler stays subscribed for the whole lifetime of the store.
         m_dspConnection.OnConnectedAndReadyStateChanged += ConnectedAndReadyStateChanged;
      }
      #endregion

      #region Private Methods
      /// <summary>
      /// Fires on any change of the state. Only the change into connected and ready triggers a
      /// resend; a disconnect does nothing.
      /// </summary>
      private void ConnectedAndReadyStateChanged(object sender, EventArgs e)
      {
         if (m_dspConnection.DspIsConnectedAndReady)
         {
            ResendDspCoefficients();
         }
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Returns the cached coefficient for this number and index, or creates one of
      /// coefficientType bound to the connection. If the key was first created with another type,
      /// that object is returned and the caller's cast fails with InvalidCastException.
      /// </summary>
      public DspCoefficient GetCoefficient(Type coefficientType, UInt16 coefficientNumber, UInt16 coefficientIndex)
      {
         // coefficientType must derive from DspCoefficient and have a constructor taking the
         // connection and the CoefficientIdentity, which CreateInstance calls.
         PriroraAssert.Assert(coefficientType.IsSubclassOf(typeof(DspCoefficient)), "The type MUST be a type of DSP coefficient!");

         // Lookup and add happen under one lock, so two threads asking for the same key get the
         // same object.
         lock (m_coefficients)
         {
            var ci = new CoefficientIdentity(coefficientNumber, coefficientIndex);
            if (m_coefficients.TryGetValue(ci, out var coefficient))
            {
               return coefficient;
            }

            var newCoefficient = (DspCoefficient)Activator.CreateInstance(coefficientType, m_dspConnection, ci);
            m_coefficients.Add(ci, newCoefficient);
            return newCoefficient;
         }
      }

      private void ResendDspCoefficients()
      {
         List<DspCoefficient> coeffs;
         // Only the snapshot is taken under the lock, and the sends run after it is released, so
         // lookups are not blocked while values go out. Coefficients added in the meantime are not
         // resent in this pass.
         lock (m_coefficients)
         {
            coeffs = m_coefficients.Values.ToList();
         }

         s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Resending {coeffs.Count} coefficients");

         foreach (DspCoefficient coefficient in coeffs)
         {
            // Each coefficient decides what its last value is; the store only triggers the resend.
            coefficient.ResendLastValue();
         }

      }
      #endregion
   }
}
