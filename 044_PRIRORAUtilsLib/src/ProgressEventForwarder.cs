/*
 * Claims one weighted slot in a ProgressCombiner at construction, and through a handler shaped
 * like EventHandler<ProgressEventArgs> copies each reported percentage into that slot.
 */
namespace PRIRORA.UtilsLib
{
    public class ProgressEventForwarder
    {
        public ProgressEventForwarder(ProgressCombiner progressCombiner, int weight = 1)
        {
            m_progressCombiner = progressCombiner;
            m_id = m_progressCombiner.RegisterProgressReporter(weight);
        }

        public void UpdateProgress(object sender, ProgressEventArgs pea)
        {
            m_progressCombiner.UpdateProgress(m_id, pea.PercentProgress);
        }

        private readonly ProgressCombiner m_progressCombiner;
        private readonly int m_id;
    }
}
