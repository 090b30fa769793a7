/*
 * Keeps one SoloBlock per regularity and regular pair for the life of the process, building each
 * block on its first request. GetSoloBlock makes concurrent callers asking for the same pair share
 * a single block: one caller builds it outside the lock while the others wait.
 */
using System.Collections.Generic;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.Plugin.Solo
{
  class SoloBlockStore : Singleton<SoloBlockStore>
  {

    #region Methods

    public SoloBlock GetSoloBlock(AssignerRegularity blockRegularity, int blockRegular)
    {
      return GetSoloBlock(new RegularAndRegularity(blockRegularity, blockRegular));
    }

    /// <summary>
    /// Under the lock a key is stored, marked as under construction, or absent. For an absent key
    /// this caller marks it and becomes the builder; for a marked key it sleeps 1 ms and looks
    /// again. Construction and AssignToPlugin run outside the lock, so requests for other keys are
    /// not blocked meanwhile.
    /// </summary>
    public SoloBlock GetSoloBlock(RegularAndRegularity blockRegularAndRegularity)
    {
      SoloBlock result;
      bool needToCreateSoloBlock;
      while (true)
      {
        bool retryAfterPause = false;
        lock (m_dataLock)
        {
          needToCreateSoloBlock = false;
          if (!m_allSoloBlocks.TryGetValue(blockRegularAndRegularity, out result))
          {
            if (m_soloBlocksUnderConstruction.Contains(blockRegularAndRegularity))
            {
              retryAfterPause = true;
            }
            else
            {
              m_soloBlocksUnderConstruction.Add(blockRegularAndRegularity);
              needToCreateSoloBlock = true;
            }
          }
        }

        if (retryAfterPause)
        {
          Thread.Sleep(1);
        }
        else
        {
          break;
        }
      }

      // This really would be a coding error, but hopefully this library internal assert never triggers.
      PriroraAssert.Assert(result != null ^ needToCreateSoloBlock, $"{nameof(SoloBlockStore)}.{nameof(GetSoloBlock)} must either find an existing block (if there is one) or build a new one (if not).");

      if (needToCreateSoloBlock)
      {
        try
        {
          result = new SoloBlock(blockRegularAndRegularity.Regularity, blockRegularAndRegularity.Regular);
          result.AssignToPlugin();
        }
        catch
        {
          // If building fails, the mark is cleared so waiting callers stop spinning and one of
          // them retries the build; the exception still reaches this caller.
          lock (m_dataLock)
          {
            m_soloBlocksUnderConstruction.Remove(blockRegularAndRegularity);
          }
          throw;
        }
      }

      lock (m_dataLock)
      {
        if (needToCreateSoloBlock)
        {
          // Stores the block and clears the mark in one locked step, so a waiting caller finds the
          // block on its next look.
          m_allSoloBlocks.Add(blockRegularAndRegularity, result);

          m_soloBlocksUnderConstruction.Remove(blockRegularAndRegularity);
        }
      }

      return result;
    }

    #endregion // Methods

    #region Data

    private readonly Dictionary<RegularAndRegularity, SoloBlock> m_allSoloBlocks = new Dictionary<RegularAndRegularity, SoloBlock>();
    private readonly HashSet<RegularAndRegularity> m_soloBlocksUnderConstruction = new HashSet<RegularAndRegularity>();

    private readonly object m_dataLock = new object();

    #endregion // Data

  }
}
