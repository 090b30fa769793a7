/*
 * Base for tile outputs. Each instance takes a unique id from an interlocked static counter, and
 * GetMessageKey joins a message code with that id; for example, code 5 on output 3 gives "5_3".
 */
using System.Threading;

namespace PRIRORA.DeviceManagement.IO
{
	public abstract class TileOutput
	{
		private static int s_outputCounter;
		protected readonly int m_outputId;
		protected readonly PriroraDevice m_tile;
		protected readonly int m_num;
		protected readonly object m_lockObject;

		protected TileOutput(PriroraDevice tile, int num)
		{
			m_outputId = Interlocked.Increment(ref s_outputCounter);
			m_tile = tile;
			m_num = num;
			m_lockObject = new object();
		}

		public int Num => m_num;

		public string GetMessageKey(byte messageCode) => string.Format("{0}_{1}", messageCode, m_outputId);

		public abstract void Resend();
	}
}
