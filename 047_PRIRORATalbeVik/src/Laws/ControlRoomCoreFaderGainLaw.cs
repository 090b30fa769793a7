/*
 * Builds one shared piecewise configuration from two fixed tables when the type is first used. The
 * same configuration both tests whether a prepare event suits this law and builds the law.
 * BuildLawIfCompatible therefore returns an instance only when UseMe accepts the arguments, and
 * null otherwise.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Laws
{
   public class ControlRoomCoreFaderGainLaw : FaderGainPiecewiseLaw
   {
      private static readonly FaderLawConfigData s_lawConfigData;

      static ControlRoomCoreFaderGainLaw()
      {
         // Each array holds eleven ascending entries, and the two go into the configuration
         // together, so changing one table without the other shifts their alignment.
         var dbData = new[] {-10000.0, -85, -60, -40, -30, -20, -10, -5, 0, 6, 12};
         var controlData = new[] {0.0, 0.5, 8, 18, 29, 40, 54, 64, 74, 84, 94};  
         s_lawConfigData = new FaderLawConfigData(dbData, controlData, true);
      }

      public static bool UseMe(PrepareEventArgs prepareEventArgs)
      {
         return UseMe(s_lawConfigData, prepareEventArgs);
      }
      
      public static ILaw BuildLawIfCompatible(RealPrepareEventArgs realPrepareEventArgs,
         double maxControlPosition, double minControlPosition)
      {
         ILaw law = null;

         if (UseMe(realPrepareEventArgs))
            law = new ControlRoomCoreFaderGainLaw(realPrepareEventArgs, maxControlPosition, minControlPosition);

         return law;
      }

      public ControlRoomCoreFaderGainLaw(RealPrepareEventArgs prepareEventArgs, 
         double maxControlPosition, double minControlPosition) 
         : base(s_lawConfigData, prepareEventArgs, maxControlPosition, minControlPosition)
      {
      }
   } // End of class ControlRoomCoreFaderGainLaw
} // End of namespace PRIRORA.TalbeVik.Laws
