/*
 * A 256-character ring buffer that one side fills with Push and the other drains with Read. Two
 * semaphores count the filled and free slots, so each side blocks instead of overrunning the
 * other.
 */
using System.IO;
using System.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.TermMan
{
public class WriteableReader : TextReader
{
 readonly char[] m_chrArr = new char[256];

 /// <summary>
 /// Byte indexes wrap from 255 to 0 when incremented, which makes the array a ring without a
 /// modulo.
 /// </summary>
 byte m_wrHead;
 byte m_rdHead;

 readonly Semaphore m_signalCharReady = new Semaphore(0, int.MaxValue);
 readonly Semaphore m_signalSlotFree = new Semaphore(256, 256);

 public void Push(char chr)
 {
  m_signalSlotFree.WaitOne();
  m_chrArr[m_wrHead++] = chr;
  m_signalCharReady.Release(1);
 }

 public override int Peek()
 {
  // Takes one ready count and gives it straight back, testing for a character without blocking or
  // consuming it.
  if (!m_signalCharReady.WaitOne(0))
  {
   return -1;
  }
  m_signalCharReady.Release(1);
  return m_chrArr[m_rdHead];
 }

 public override int Read()
 {
  m_signalCharReady.WaitOne();
  char chr = m_chrArr[m_rdHead++];
  m_signalSlotFree.Release(1);
  return chr;
 }


 protected override void Dispose(bool disposing)
 {
  if (disposing)
  {
   m_signalCharReady?.Dispose();
   m_signalSlotFree?.Dispose();
  }

  base.Dispose(disposing);
 }

}
}
